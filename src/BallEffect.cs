using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DigitalRuby.LightningBolt;

public class BallEffect : MonoBehaviour {

    public int m_ComboCount;

    public GameObject m_Combo1;
    public GameObject m_Combo2;
    public GameObject m_Combo3;
    public GameObject m_JumpEffect;
    public GameObject m_CollisionEffect;
    public Image m_ImgChao;

    // Use this for initialization
    void Start () {

        
	}

    public LightningBoltScript m_BoltPrefabs;
    public LightningBoltScript m_BoltJump;
    public GameObject m_Ground;

    public List<LightningBoltScript> m_ListBolt = new List<LightningBoltScript>();

    public int max_number_line = 5;


    public void LoadEffect() {
        if (m_BoltPrefabs != null) {
            m_ListBolt.Clear();
            LightningBoltScript[] bolts = FindObjectsOfType<LightningBoltScript>();
            if (bolts.Length > 0) {
                foreach (LightningBoltScript bolt in bolts) {
                    if (bolt.name.Equals("Bolt_Jump")) {
                        continue;
                    }
                    m_ListBolt.Add(bolt);
                }
            }
            if (m_ListBolt.Count == 0) {
                for (int i = 0; i < max_number_line; i++) {
                    LightningBoltScript bl = Instantiate(m_BoltPrefabs);
                    m_ListBolt.Add(bl);
                    bl.ManualMode = true;
                }
            }
            if (m_BoltJump != null) {
                m_BoltJump.StartObject = gameObject;
                m_BoltJump.ManualMode = true;
            }
        }

        m_Ground = GameObject.Find("Ground");
    }

    public void UpdateEffect(int comboCount) {

        m_ComboCount = comboCount;
        if (m_ComboCount >= 3) {
            StopEffect(m_Combo1);
            StopEffect(m_Combo2);
            StartEffect(m_Combo3);
            if (m_ImgChao != null) {
                m_ImgChao.enabled = true;
            }
            StartDunkEffect();
        }
        else if (m_ComboCount >= 2) {
            StopEffect(m_Combo1);
            StartEffect(m_Combo2);
            StopEffect(m_Combo3);
            if (m_ImgChao != null) {
                m_ImgChao.enabled = false;
            }
        }
        else if (m_ComboCount >= 1) {
            StartEffect(m_Combo1);
            StopEffect(m_Combo2);
            StopEffect(m_Combo3);
            if (m_ImgChao != null) {
                m_ImgChao.enabled = false;
            }
        }
        else {
            StopEffect(m_Combo1);
            StopEffect(m_Combo2);
            StopEffect(m_Combo3);
            if (m_ImgChao != null) {
                m_ImgChao.enabled = false;
            }
        }
    }

    void StartEffect(GameObject combo) {
        ParticleSystem[] particles = combo.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in particles) {
            particle.Play();
        }
        TrailRenderer[] trails = combo.GetComponentsInChildren<TrailRenderer>();
        foreach (TrailRenderer trail in trails) {
            trail.enabled = true;
        }
    }
    void StopEffect(GameObject combo) {

        CancelInvoke("ResumeTrail");
        ParticleSystem[] particles = combo.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in particles) {
            particle.Stop();
        }
        TrailRenderer[] trails = combo.GetComponentsInChildren<TrailRenderer>();
        foreach (TrailRenderer trail in trails) {
            trail.enabled = false;
        }
    }

    public void ResetTrail() {
        TrailRenderer[] trail = GetComponentsInChildren<TrailRenderer>();
        if (trail.Length > 0) {
            foreach (TrailRenderer obj in trail) {
                if (!obj.enabled) {
                    return;
                }
                obj.enabled = false;
                obj.Clear();
            }
            Invoke("ResumeTrail", 0.1f);
        }
        
    }

    void ResumeTrail() {
        TrailRenderer[] trail = GetComponentsInChildren<TrailRenderer>();
        foreach (TrailRenderer obj in trail) {
            obj.enabled = true;
            obj.Clear();
        }
    }

    public void StartJumpEffect() {
        StartJumpSound();
        StartBoltJumpEffect(0.5f);
        StartJumpParticle();
    }

    void StartJumpParticle() {
        if (m_ComboCount < 3) {
            return;
        }
       
        if (m_JumpEffect == null) {
            return;
        }
        ParticleSystem[] particles = m_JumpEffect.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in particles) {
            particle.Play();
        }
    }

    public AudioClip sfxSpecialJump;
    void StartJumpSound() {
        if (m_ComboCount > 1 && sfxSpecialJump != null) {
            SoundManager.getInstance().PlaySound(sfxSpecialJump, false);
        }
        else {
            SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxJump, false);
        }
    }

    public void StartBoltJumpEffect(float time) {
        if (m_BoltJump == null) {
            return;
        }
        if (m_ComboCount <= 1) {
            return;
        }
        StopCoroutine("DoStartBoltJumpEffect");
        StartCoroutine("DoStartBoltJumpEffect", time);
    }

    public IEnumerator DoStartBoltJumpEffect(float time) {
        m_BoltJump.ManualMode = false;
        yield return new WaitForSeconds(time);
        m_BoltJump.ManualMode = true;
    }

    public void StartDunkEffect() {
        if (m_ComboCount < 3) {
            return;
        }

        if (m_CollisionEffect == null) {
            return;
        }
        ParticleSystem[] particles = m_CollisionEffect.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in particles) {
            particle.Play();
        }
        
    }

    public void StartBoltEffect() {
        StartBoltEffect(gameObject.transform.position);
    }

    public void StartBoltEffect(Vector3 pos) {

        if (m_ListBolt.Count > 0) {
            SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxThunder, false);
            StartCoroutine(DoStartBoltEffect(pos));
        }
    }

    public IEnumerator DoStartBoltEffect(Vector3 pos) {

        for (int i = 0; i < max_number_line; i++) {
            LightningBoltScript bl = m_ListBolt[i];
            bl.transform.position = new Vector3(pos.x, bl.transform.position.y, 0);
            bl.ManualMode = false;
        }

        yield return new WaitForSeconds(0.8f);

        for (int i = 0; i < max_number_line; i++) {
            LightningBoltScript bl = m_ListBolt[i];
            bl.transform.position = new Vector3(pos.x, bl.transform.position.y, 0);
            bl.ManualMode = true;
        }
    }


}
