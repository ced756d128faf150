using UnityEngine;
using System;

public class DunkHitListener : MonoBehaviour 
{
	public Action<float> OnDunkHitted = null;

	// Use this for initialization
	void Start () 
	{

	}

	// Update is called once per frame
	void Update () 
	{

	}

	public void DunkHitted (float ballSpeed)
	{
		if( OnDunkHitted != null )
			OnDunkHitted(ballSpeed);
	}
}
