/*
 * Screen anchor spots for a popup: three along the bottom, then three along the top.
 */
using UnityEngine;

public enum GameCirclePopupLocation
{
	BOTTOM_LEFT,  BOTTOM_CENTER,  BOTTOM_RIGHT, 
	TOP_LEFT, TOP_CENTER, TOP_RIGHT
}
