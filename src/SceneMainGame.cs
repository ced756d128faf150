/*
 * Runs the classic mode with one persistent ball. Start fits the walls and top to the camera,
 * takes the scene's ball and basket, and routes taps, dunk hits and continue requests here. Each
 * score flips m_Direct, spawns a board on the other side and restarts a countdown of
 * GameConfig.TIME_FOR_JUMP. The countdown only runs once the score is above zero. When time runs
 * out, CheckGameOver removes control and enables this object's trigger. The ball touching that
 * trigger, or 5 seconds passing, calls ForceTimeOut, which opens the game-over UI unless a score
 * restored control first.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneMainGame : MyScene
{



    [Header("Game Object")]
    private GameObject m_PrefabsBasketBoard;
    private BallController m_BallController;
    public DunkManager m_CurrentBasket;
    public GameObject m_LeftWall, m_RightWall, m_Ground, m_Top;
    /// <summary>
    /// BoxCollider2D on this object, enabled only between a timeout and the ball reaching it, so it
    /// acts as the game-over sensor.
    /// </summary>
    private BoxCollider2D m_ColliderCheckGameOver;



    [Header("Main Game UI")]
    public MainGameUI m_MainGameUI;
    public SplashEffect m_SplashEffect;

    [Header("Game Info")]
    private float m_Time;
    private int m_Score;
    private int m_CountDunk = 0;

    private int m_PerfectCount = 0;
    /// <summary>
    /// m_CanPlay gates taps, the timer and CheckGameOver. m_CanCountTime stays false until
    /// StartCountTime or a score turns it on.
    /// </summary>
    private bool m_CanPlay, m_CanCountTime;

    public DunkHitListener m_DunkHitListener;
    public FitCamera m_FitCamera;
    public CameraControl m_CameraShake;

    /// <summary>
    /// Holds BallController.MOVE_RIGHT or MOVE_LEFT; it is negated in ChangeDirect and multiplied
    /// into each new board's x.
    /// </summary>
    private int m_Direct = BallController.MOVE_RIGHT;

    private float m_Dunk_PosX = 5f;
    public float m_Height = 10f, m_Width = 10f;

    // Start is called before the first frame update
    public void Start()
    {
        base.Start();
        ApplicationConfig.getInstance().m_GameMode = GameConfig.MODE_CLASSIC;

        LoadPrefabs();

        SetupScreenAndCamera();

        m_CanPlay = false;
        m_CanCountTime = false;
        Invoke("EnableCanPlayGame", 0.05f);

        // Uses the single BallController already in the scene and keeps it for the whole game
        // instead of respawning it.
        m_BallController = FindObjectOfType<BallController>();
        m_BallController.LoadBallShadow();
        m_BallController.DoJumpUp(0.1f);
        

        // The basket placed in the scene is the first target; spawning begins with the first
        // score.
        if (m_CurrentBasket == null)
        {
            m_CurrentBasket = GameObject.FindGameObjectWithTag(GameTags.BasketBoard).GetComponent<DunkManager>();
        }
        m_CurrentBasket.SetBall(m_BallController);

        ResetGameData();

        UpdateScore(0);

        if (m_DunkHitListener == null)
        {
            m_DunkHitListener = GameObject.FindGameObjectWithTag(GameTags.DunkHitListener).GetComponent<DunkHitListener>();
        }
        m_DunkHitListener.OnDunkHitted = OnDunkHitted;


        m_MainGameUI.m_OnTouchScreen = OnTouchScreen;

        m_MainGameUI.OnContinueGame = OnContinueGame;

        if (!ApplicationConfig.getInstance().m_IsTutorial)
            m_MainGameUI.ShowGuide("TAP TO DUNK", 0f, true);


        // The game-over sensor starts disabled; CheckGameOver turns it on.
        m_ColliderCheckGameOver = GetComponent<BoxCollider2D>();
        m_ColliderCheckGameOver.enabled = false;

    }



    void LoadPrefabs()
    {
        m_PrefabsBasketBoard = Resources.Load<GameObject>("Prefabs/GamePlay/BasketBoard");

    }

   

    void EnableCanPlayGame()
    {
        m_CanPlay = true;

    }


    void OnTouchScreen()
    {
        DoJump();
    }

    void DoJump()
    {
        if (m_CanPlay && m_BallController != null)
        {
            m_BallController.DoJump();
        }
    }

    void ResetGameData()
    {

        m_Score = 0;
        m_PerfectCount = 0;
        m_Direct = BallController.MOVE_RIGHT;
        m_CanPlay = true;
        m_Time = GameConfig.TIME_FOR_JUMP;
        UpdateScore(0);
    }


    void SetupScreenAndCamera()
    {
        m_FitCamera.SetupScreenAndCamera();
        m_Dunk_PosX = (m_FitCamera.widthToBeSeen / 2) - 1f;
        m_Height = m_FitCamera.heightToBeSeen;
        m_Width = m_FitCamera.widthToBeSeen;


        m_LeftWall.transform.position = new Vector3(-m_FitCamera.widthToBeSeen / 2 - 1f, 0, 0);
        m_RightWall.transform.position = new Vector3(m_FitCamera.widthToBeSeen / 2 + 1f, 0, 0);
        m_Top.transform.position = new Vector3(0, m_Height, 0);
    }

    void Update()
    {

        UpdateTimer();
    }

    /// <summary>
    /// Counts down only while playing, counting and with a score above zero, so the first basket
    /// has no time limit. When m_Time reaches 0 it is clamped and CheckGameOver runs. That clears
    /// m_CanPlay, so later frames return early and the check fires once.
    /// </summary>
    void UpdateTimer()
    {
        if (!m_CanPlay)
            return;




        if (!m_CanCountTime)
            return;

        if (m_Score <= 0)
        {
            return;
        }

        m_Time -= Time.deltaTime;
        if (m_Time <= 0f)
        {
            m_Time = 0f;

            CheckGameOver();
        }

        m_MainGameUI.UpdateTimer(m_Time, GameConfig.TIME_FOR_JUMP);




    }

    public void StartGame()
    {
        // The board direction follows the ball's current direction.
        m_Direct = m_BallController.m_Direct;
        m_Score = 0;
        UpdateScore(0);
        StartCountTime();
    }

    public void RestartGame()
    {
        m_MainGameUI.ResetUI();
        ResetGameData();
        UpdateScore(0);
        m_CanPlay = true;


    }

    public void CheckGameOver()
    {

        if (!m_CanPlay)
            return;


        m_CanPlay = false;
        // After a timeout the ball can no longer be steered until DoGetScore or OnContinueGame
        // gives control back.
        m_BallController.m_CanControll = false;

        m_MainGameUI.ShowGuide("TIME OUT", 0f, true);

        // The sensor and a 5-second backstop both lead to ForceTimeOut. The pending call is
        // cancelled first so only one is queued.
        m_ColliderCheckGameOver.enabled = true;
        CancelInvoke("ForceTimeOut");
        Invoke("ForceTimeOut",5f);
            
        
    }











    public void NextBasketBoard()
    {
        GameObject dunk = Instantiate(m_PrefabsBasketBoard);
        m_CurrentBasket = dunk.GetComponent<DunkManager>();

        if (m_Direct == BallController.MOVE_LEFT)
        {
            m_CurrentBasket.transform.localScale = new Vector3(-1, 1, 1);

        }
        m_CurrentBasket.m_DunkHitListener = m_DunkHitListener;
        // The ball gets the same direction as the new board.
        m_BallController.m_Direct = m_Direct;






        /// Tính toán Vị trí và hướng của Basket mới tạo

        float currentDunkPercentY = 65f;
        float fixPosX = 0;
        float rotateZ = 0;
        bool hasBoard = true;

        // Integer ranges exclude the top: 75–84 below score 15, 85–104 below 30 and 85–119
        // afterwards, so later boards can sit above y = m_Width.
        if (m_Score < 15)
        {
            currentDunkPercentY = Random.Range(75, 85);
        }
        else if (m_Score < 30)
        {
            currentDunkPercentY = Random.Range(85, 105);
        }
        else
        {
            currentDunkPercentY = Random.Range(85, 120);
        }


        m_CountDunk++;
        // From score 15, once m_CountDunk reaches a fresh 2–5 draw, the board shifts inward by
        // 0.5–2.5. It also tilts by -20 to 19 degrees when the count is at least 3. From score 30
        // it loses its backboard one time in three. The count then restarts.
        if (m_Score >= 15 && m_CountDunk >= Random.Range(2, 6))
        {

            if (m_CountDunk >= 3)
            {
                rotateZ = Random.Range(-20, 20);
            }
            if (m_Score >= 30)
            {
                if (Random.Range(1, 4) >= 3)
                {
                    hasBoard = false;
                }
            }

            fixPosX = Random.Range(0.5f, 2.5f);
            m_CountDunk = 0;
        }



        // Unlike hanging mode, y grows upward from 0 as a share of the width: width 10 and 80
        // percent give y = 8.
        Vector3 pos = new Vector3(m_Direct * (m_Dunk_PosX - fixPosX), m_Width * (currentDunkPercentY / 100f), 0);
        m_CurrentBasket.SetPositionInfo(m_Direct, pos, hasBoard, rotateZ);
        m_CurrentBasket.SetBall(m_BallController);

       
        m_CurrentBasket.Show();
        // Every new board restarts the full jump time.
        StartCountTime();
       

    }



    public void DoGetScore(int score)
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxScore);

        m_MainGameUI.HideGuide(true);
        m_Score += score;
        UpdateScore(score);
        // A score also undoes a timeout in progress: play, counting and control come back, the
        // sensor is switched off and the pending ForceTimeOut is dropped.
        m_CanCountTime = true;
        m_CanPlay = true;
        m_BallController.m_CanControll = true;
        if (m_ColliderCheckGameOver.enabled)
            m_ColliderCheckGameOver.enabled = false;

        ChangeDirect();
        NextBasketBoard();
        CancelInvoke("ForceTimeOut");

    }

    void ChangeDirect()
    {
        m_Direct = -m_Direct;
    }

    public void UpdateScore(int scoreBonus)
    {
        m_MainGameUI.UpdateScore(m_Score, scoreBonus);
    }



    public void StartCountTime()
    {
        m_Time = GameConfig.TIME_FOR_JUMP;
        m_CanCountTime = true;
        UpdateTimer();
    }

    public void OnDunkHitted(float ballSpeed)
    {
        int point = GameConfig.GetScoreFromSpeed(ballSpeed);

        // A hit worth 2 or more is a perfect: the ball's combo grows, and from the second perfect
        // in a row the streak length is added, so 2, 2, 2 scores 2, 4, 5.
        if (point >= 2)
        {
            if (m_BallController != null)
            {
                m_BallController.CountCombo();
            }

            Color splashColor = Color.white;
            // From a combo of 3 the camera shakes, the splash uses the ball's skin colour and the
            // bolt effect starts.
            if (m_BallController.m_CountCombo >= 3)
            {
                m_CameraShake.Shake(1.2f, 4, 20);
                splashColor = m_BallController.m_SkinColor;
                m_BallController.m_BallEffect.StartBoltEffect();
            }


            m_SplashEffect.StartEffect(splashColor);
            SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxScoreCombo);
            ++m_PerfectCount;

            if (m_PerfectCount >= 2)
            {
                point += m_PerfectCount;
            }
       

        }
        else
        {

            if (m_PerfectCount > 0)
            {
                m_MainGameUI.CountCombo();
            }

            m_PerfectCount = 0;
            m_BallController.ResetCombo();
        }

        m_MainGameUI.ShowPerfectCount(m_PerfectCount);

        DoGetScore(point);

    }


    public void OnContinueGame(int saveLifeCount) 
    {
        m_CanPlay = true;
        m_BallController.m_CanControll = true;
        m_MainGameUI.UpdateTimer(GameConfig.TIME_FOR_JUMP, GameConfig.TIME_FOR_JUMP);
        // After continuing, the score is kept and the timer shows full but stays stopped until the
        // next score turns counting back on.
        m_CanCountTime = false;
        m_MainGameUI.HideGuide(true);
        CancelInvoke("ForceTimeOut");

    }

  

    void OnTriggerStay2D(Collider2D collision)
    {

        // Ignored while the main game UI object is inactive.
        if (!m_MainGameUI.m_UIMainGame.activeSelf)
            return;
      
        // Reacts only in the timed-out state. Disabling the sensor at once keeps later physics
        // steps from rescheduling ForceTimeOut.
        if (!m_CanPlay && !m_BallController.m_CanControll && collision.gameObject.CompareTag(GameTags.Ball))
        {

            CancelInvoke("ForceTimeOut");

            Invoke("ForceTimeOut", 0.2f);

            m_ColliderCheckGameOver.enabled = false;
        }


    }

    void ForceTimeOut()
    {

        if (!m_MainGameUI.m_UIMainGame.activeSelf)
            return;

    
        // If a score gave control back in the meantime, the queued timeout does nothing.
        if (m_BallController.m_CanControll)
            return;

        // Otherwise play ends: the combo and the perfect display are cleared and the game-over UI
        // is asked to show.
        m_CanPlay = false;
        m_BallController.ResetCombo();
        m_MainGameUI.ShowPerfectCount(0);
        m_MainGameUI.CheckToShowGameOver();
    }

}
