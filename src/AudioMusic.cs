/*
 * Identifies music tracks; MainMenu is zero and the later values count up by one.
 */
using UnityEngine;

public enum AudioMusic
{
	MainMenu = 0,
	InGame,
	InGamePressured,
	None
}
