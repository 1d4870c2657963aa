#pragma warning disable 168
using UnityEngine;

/// <summary>
/// Explicit values 0 to 3, so a default IngredientUnit is Spoon.
/// </summary>
public enum IngredientUnit
{
	Spoon = 0,
	Cup = 1,
	Bowl = 2,
	Piece = 3 // E.g. "5 slices of bread" is converted to "5 pieces of bread"
}
