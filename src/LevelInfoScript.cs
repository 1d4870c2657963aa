/*
 * Holds fixed per-level tuning data for 16 packs of 8 levels in one static three-dimensional
 * table, along with two static star totals and a default time constant. Callers index the table as
 * levelInfo[pack - 1, level - 1, field], using the LevelInfoOrder enum cast to int to pick the
 * field. For example, levelInfo[2, 4, (int)LevelInfoOrder.TimeTargetTime] reads level 3-5's 21.0.
 * Nothing here computes or checks values, so any edit to the table changes gameplay data directly.
 */
using UnityEngine;

/// <summary>
/// Every shown member is static, so the data is reachable without an instance of this component in
/// the scene.
/// </summary>
public class LevelInfoScript : MonoBehaviour {
	/// <summary>
	/// The members take the values 0, 1 and 2 in declaration order, matching the column order of
	/// each table row, so reordering or inserting members would make every lookup read the wrong
	/// column.
	/// </summary>
	public enum LevelInfoOrder { StarExpiryTime, TimeTargetTime, StarsRequiredToUnlock };
	/// <summary>
	/// Evaluates to 192.
	/// </summary>
	public static int safeStarsRequiredToUnlockFreemium = 6 * 4 * 8; // 6 packs * 4 cogs * 8 levels
	/// <summary>
	/// Evaluates to 384, twice the freemium figure because the pack count doubles from 6 to 12.
	/// </summary>
	public static int safeStarsRequiredToUnlockPremium = 12 * 4 * 8; // 12 packs * 4 cogs * 8 levels
	// CogID: T2/T3(0), LevelID: StarExpiryTime(0), TargetTime(1), starsRequiredToUnlock(2)
	public const float cDefaultTimeAttackTime = 5940.0f;
	
	/// <summary>
	/// The dimensions are 16 by 8 by 3, and C# requires every inner block to have exactly 8 rows of
	/// 3 values, so a level cannot be added to one pack alone. Star counts are stored as floats and
	/// must be cast to compare with integer star totals. Within each pack the star requirement
	/// rises strictly from level 1 to 8, but it does not rise across packs: pack 2 starts at 14
	/// after pack 1 ends at 16, and pack 9 starts at 135 after pack 8 ends at 185.
	/// </summary>
	public static float[,,] levelInfo = new float[,,]
	{{// pack 1, buzzsaw
		{10.0f,8f,0}, // 1-1
		{15.0f,13f,1}, // 1-2
		{15.0f,8,4}, // 1-3
		{19.0f,12f,7}, // 1-4
		{8.0f,5,10}, // 1-5
		{8.0f,9.5f,12}, // 1-6
		{15.0f,13.0f,14}, // 1-7
		{8.0f,19.0f,16}}, // 1-8
																				// pack 2, buzzsaw
		{{12.0f,21.0f,14},{18.0f,9.5f,18},              // 2-1, 2-2
		{24.0f,18.0f,21},{24.0f,21.0f,25},              // 2-3, 2-4
		{17.5f,15.0f,30},{10.0f,15.0f,34},              // 2-5, 2-6
		{15.0f,18.0f,39},{17.5f,12.0f,44}},             // 2-7, 2-8
																				// pack 3, buzzsaw
		{{15.0f,13.0f,39},{17.5f,23.0f,41},              // 3-1, 3-2
		{22.5f,19.0f,45},{27.5f,14.0f,50},               // 3-3, 3-4
		{16.0f,21.0f,53},{12.0f,32.0f,57},               // 3-5, 3-6
		{18.0f,22.0f,62},{32.0f,40.0f,68}},              // 3-7, 3-8
																				// pack 4, buzzsaw
		{{7.50f,16.0f,68},{7.50f,15.0f,71},              // 4-1, 4-2
		{12.0f,25.0f,74},{12.0f,17.0f,79},               // 4-3, 4,4
		{10.5f,21.0f,83},{6.00f,14.0f,85},               // 4-5, 4-6
		{13.50f,26.0f,88},{7.50f,23.0f,90}},             // 4-7, 4-8
																				// pack 5, sawblade
		{{8.75f,15.0f,91},{31.25f,25.0f,93},             // 5-1, 5-2
		{13.75f,17.0f,98},{18.75f,23.0f,100},            // 5-3, 5-4
		{12.50f,18.0f,104},{17.50f,27.0f,109},           // 5-5, 5-6
		{10.0f,18.0f,111},{20.0f,19.0f,115}},            // 5-7, 5-8
																				// pack 6, sawblade
		{{10.0f,19.0f,116},{7.5f,15.0f,118},             // 6-1, 6-2
		{ 5.0f,14.0f,123},{11.25f,20.0f,126},            // 6-3, 6-4
		{16.25f,27.0f,129},{5.0f,22.0f,134},             // 6-5, 6-6
		{12.5f,25.0f,137},{16.25f,28.0f,140}},           // 6-7, 6-8
																				// pack 7, sawblade
		{{ 6.6f,20.0f,137},{ 6.6f,12.0f,140},            // 7-1, 7-2
		{ 6.6f,23.0f,144},{26.4f,26.0f,150},             // 7-3, 7-4
		{15.4f,28.0f,152},{24.2f,25.0f,154},             // 7-5, 7-6
		{ 5.5f,19.0f,157},{ 7.7f,30.0f,164}},            // 7-7, 7-8
																				// pack 8, sawblade
		{{17.00f,42.0f,166},{9.00f,16.0f,168},           // 8-1, 8-2
		{7.00f,19.0f,170},{5.00f,27.0f,172},             // 8-3, 8-4
		{13.00f,25.0f,177},{17.00f,50.0f,180},           // 8-5, 8-6
		{19.00f,21.0f,183},{21.00f,26.0f,185}},          // 8-7, 8-8
																				// pack 9, sawblade unlocked at start
		{{ 8.0f,10.0f,135},{ 7.0f,10.0f,138},            // 9-1, 9-2
		{ 6.0f,15.0f,141},{10.0f,11.0f,143},             // 9-3, 9-4
		{ 7.0f,17.0f,145},{ 5.0f,11.0f,148},             // 9-5, 9-6
		{12.0f,15.0f,151},{ 5.0f,17.0f,154}},            // 9-7, 9-8
																				// pack 10,
		{{ 5.0f,20.0f,158},{ 7.0f,24.0f,161},            // 10-1, 10-2
		{ 9.5f,28.0f,164},{ 5.5f,28.0f,166},             // 10-3, 10-4
		{ 5f,16.0f,169},{ 8.0f,18.0f,172},               // 10-5, 10-6
		{ 8.0f,22.0f,175},{ 8.0f,17.0f,177}},            // 10-7, 10-8
																				// pack 11,
		{{22.00f,23.0f,180},{4.00f,18.0f,183},           // 11-1, 11-2
		{9.50f,16.0f,186},{15.0f,18.0f,189},             // 11-3, 11-4
		{ 9.5f,13.0f,190},{ 8.50f,13.0f,192},            // 11-5, 11-6
		{ 8.50f,18.0f,194},{17.00f,21.0f,197}},           // 11-7, 11-8
																				// pack 12,
		{{ 6.0f,18.0f,200},{6.50f,10.0f,203},            // 12-1, 12-2
		{ 2.5f,11.0f,204},{17.00f,24.0f,206},            // 12-3, 12-4
		{ 3.5f,16.0f,208},{ 9.5f,19.0f,211},             // 12-5, 12-6
		{ 9.5f,25.0f,214},{10.0f,15.0f,217}},            // 12-7, 12-8
																				// pack 13,
		{{13.0f,27.0f,220},{22.00f,35.0f,223},           // 13-1, 13-2
		{ 6.5f,31.0f,225},{25.00f,30.0f,228},            // 13-3, 13-4
		{16.00f,26.0f,230},{ 6.5f,20.0f,233},            // 13-5, 13-6
		{17.0f,35.0f,236},{ 7.0f,20.0f,240}},            // 13-7, 13-8
																				// pack 14,
		{{4.5f,8.0f,243.0f},{4.0f,15.0f,246.0f},         // 14-1, 14-2
		{ 8.5f,13.0f,249},{ 5.5f,15.0f,251.0f},          // 14-3, 14-4
		{ 8.0f,18.0f,254},{ 6.5f,8.0f,257.0f},           // 14-5, 14-6
		{ 9.0f,21.0f,260},{ 9.5f,23.0f,263.0f}},           // 14-7, 14-8
																				// pack 15,
		{{13.0f,16.0f,265},{12.5f,17.0f,270},            // 15-1, 15-2
		{12.0f,22.0f,275},{ 7.0f,18.0f,280},             // 15-3, 15-4
		{ 3.5f,21,285},{ 7.0f,23,290},                   // 15-5, 15-6
		{ 3.0f,16,295},{6.5f,15,300}},                   // 15-7, 15-8
																			// pack 16,
		{{4f,11,330},{9f,8,335},                         // 16-1, 16-2
		{8f,20,340},{18.5f,25,346},                      // 16-3, 16-4
		{15f,19,352},{7f,23,363},                        // 16-5, 16-6
		{7f,18,370},{5f,14,380}}                         // 16-7, 16-8
	};
}
