/*
 * Declares an empty plain class with no members or behavior.
 */
using UnityEngine;

public class ClearPrefData
{
}
