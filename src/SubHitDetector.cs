using System;
using UnityEngine;

public class SubHitDetector : MonoBehaviour {
	public Action m_OnTriggerEnter;
	public Action m_OnTriggerExit;

	void OnTriggerEnter2D(Collider2D col) {
		if (col.gameObject.CompareTag(GameTags.Ball) && m_OnTriggerEnter != null) {
			m_OnTriggerEnter();
		}
	}

	void OnTriggerExit2D(Collider2D col) {
		if (col.gameObject.CompareTag(GameTags.Ball) && m_OnTriggerExit != null) {
			m_OnTriggerExit();
		}
	}
}
