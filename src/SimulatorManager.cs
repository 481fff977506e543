using UnityEngine;

/// <summary>
/// The arena's simulator object. VoxelArenaManager sits on the same GameObject.
/// </summary>
public class SimulatorManager : ALRORIOSingleton<SimulatorManager> {
}
