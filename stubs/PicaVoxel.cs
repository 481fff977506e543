// Stand-in for the PicaVoxel voxel renderer: no voxels are drawn or blown apart. Each call logs a
// line and is counted, so the host can see that it happened.
using UnityEngine;

namespace PicaVoxel {
	public class Volume : MonoBehaviour {
		public int rebuilds;

		public void Rebuild() {
			rebuilds++;
			Debug.Log("[voxel] " + gameObject.name + " rebuilt");
		}
	}

	public class Exploder : MonoBehaviour {
		public int explosions;

		public void Explode(Vector3 force) {
			explosions++;
			Debug.Log("[voxel] explosion at " + transform.position + ", force " + force);
		}
	}
}
