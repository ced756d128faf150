/*
 * Holds shared tag strings as static fields, so code compares tags against one definition.
 */
using UnityEngine;

public class GameTags : MonoBehaviour
{
    public static string Ball = "Ball";
    public static string BallInactive = "BallInactive";
    public static string ScoreManager = "ScoreManager";
    public static string DunkHitListener = "DunkHitListener";
    public static string BasketBoard = "BasketBoard";  
}
