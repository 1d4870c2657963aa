/*
 * Identifies sound effects by consecutive integers starting at zero with BallCollision. Some
 * callers work out a member by adding an offset to another member.
 */
using UnityEngine;

public enum AudioSFX
{
	BallCollision = 0,
	BallEnterLock,
	BouncerHit,
	ButtonLocked,
	ButtonPressed,
	DoorOpening,
	StarRunningOut,
	StarGained,
	SwitchHit,
	LaserLoop,
	LaserHit,
	StarMissed,
	VaultDoor,
	BlueprintUnfold,
	ButtonPressedBack,
	FoldingDoorOpen,
	FoldingDoorClose,
	IntroTipToes,
	
	NanoArmsFoldIn,
	NanoJumpIn,
	Swell,
	
	NanoSad1,
	NanoSad2,
	NanoSad3,
	
	NanoHello,
	NanoIntoVault,
	
	/// <summary>
	/// These three must stay consecutive and in this order, because the title screen plays ThiefHmm
	/// plus 0, 1 and 2 to reach ThiefHmm, ThiefAha and ThiefHmmHmm.
	/// </summary>
	ThiefHmm,
	ThiefAha,
	ThiefHmmHmm,
	MoveContainerLoop,
	NanoMisc1,
	NanoMisc2,
	
	Nano0Stars,
	Nano1Star,
	Nano2Stars,
	Nano3Stars,
	
	MagnetLoop,
	
	GooBlobEnter,
	
	NanoStartShock,
	NanoShocked0,
	NanoShocked1,
	NanoShocked2,
	
	ElectricBolt,
	
	NanoSpeech1,
	NanoSpeech2,
	NanoSpeech3,
	NanoSpeech4,
	NanoSpeech5,
	NanoSpeech6,
	
	StarDrip1,
	StarDrip2,
	StarDrip3,
	StarDrip4,
	StarDrip5
}
