/*
 * Holds the scene names as constants, so the same strings are used wherever scenes are loaded or
 * counted.
 */
using UnityEngine;

public class SceneConfig : MonoBehaviour {

	public static string SCENE_SPLASH = "SceneSplash";
	public static string SCENE_CHALLENGE = "SceneChallenge";
	public static string SCENE_HOME = "SceneHome";
	public static string SCENE_MAIN_GAME = "SceneMainGame";
	public static string SCENE_TUTORIAL = "SceneTutorial";
	public static string SCENE_SKIN = "SceneSkin";
}
