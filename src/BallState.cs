using UnityEngine;

/// <summary>
/// WaitingForSpawn is 0, so a default BallState is waiting to spawn.
/// </summary>
public enum BallState
{
	WaitingForSpawn = 0, // Doesn't have any appearance
	JumpingIn,
	Active,
	Frazzling,
	Frazzled,
	InLock,
	JumpingOut,
	FadingOut
}
