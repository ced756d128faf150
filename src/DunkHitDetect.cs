using UnityEngine;
using System;

public class DunkHitDetect : MonoBehaviour 
{
	private bool m_IsHitBegin 	= false;
	private bool m_IsHitEnd 	= false;

	private float m_HitSpeed 	= 0;
	public Action<float> OnHitted = null;

	public Rigidbody2D m_BallRigidBody;
	public SubHitDetector m_DetectTop;
	public SubHitDetector m_DetectBottom;
	// Use this for initialization
	void Start () 
	{
		resetState ();

		m_DetectTop.m_OnTriggerEnter = OnTriggerEnterTop;
		m_DetectTop.m_OnTriggerExit	= OnTriggerExitTop;

		m_DetectBottom.m_OnTriggerEnter = OnTriggerEnterBottom;
		m_DetectBottom.m_OnTriggerExit = OnTriggerExitBottom;
	}

	/// <summary>子ブロックトリガー1に触れた</summary>
	public void OnTriggerEnterTop()
	{
		if( IsHitted() )
		{
			return;
		}
		m_IsHitBegin = true;
	}
	/// <summary>子ブロックトリガー2に触れた</summary>
	public void OnTriggerEnterBottom()
	{
		if( IsHitted() )
		{
			return;
		}
		
		if( !m_IsHitBegin )
		{
			return;
		}
		
		m_IsHitEnd = true;
		m_HitSpeed = m_BallRigidBody.velocity.magnitude;
	}

	/// <summary>子ブロックトリガー1から離れた</summary>
	public void OnTriggerExitTop()
	{
		resetState();
	}
	/// <summary>子ブロックトリガー2から離れた</summary>
	public void OnTriggerExitBottom()
	{
		if( IsHitted() )
		{
			if( OnHitted != null )
				OnHitted(m_HitSpeed);
		}
		else
		{
			resetState();
		}
	}

	/// <summary>状態をリセットする</summary>
	private void resetState()
	{
		if( IsHitted() )
		{
			return;
		}

		m_IsHitBegin = false;
		m_IsHitEnd = false;
	}

	/// <summary>最後に判定が行われたか</summary>
	public bool IsHitted()
	{
		return m_IsHitBegin && m_IsHitEnd;
	}
}
