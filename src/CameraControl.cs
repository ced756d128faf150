/*
 * Moves a camera rig toward a target offset and shakes a child axis around its starting local
 * position, with both motions driven from Update. Move and Shake set their targets and enable the
 * component. Update steps each motion with MoveTowards and disables the component once neither
 * motion is running, so it does no work while idle. MainAxis carries the travel and ShakeAxis the
 * jitter, so the two add together without overwriting each other.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    #region Public Variables

    public Transform MainAxis;
    public Transform ShakeAxis;
    public float MoveSpeed = 10f;    
    public float SnapDistance = 0.25f;

    public bool IsMoving { get; private set; }

    #endregion

    #region Private Variables

    Vector3 _newPosition;    
    
    float _currentMoveSpeed;

    bool _isShaking;
    int _shakeCount;
    float _shakeIntensity;
    float _shakeSpeed;

    float _baseX;
    float _baseY;      
    
    Vector3 _nextShakePosition;

    #endregion

    #region Unity Functions

    /// <summary>
    /// Start disables the component, so the enabling done by a Move or Shake called before Start
    /// runs would be switched off again. The shake base is captured here, and every shake offset is
    /// measured from it.
    /// </summary>
    void Start()
    {
        enabled = false;    // disable this component by default

        _baseX = ShakeAxis.localPosition.x;
        _baseY = ShakeAxis.localPosition.y;
    }

    void Update()
    {
        if (IsMoving)
        {
            MainAxis.position = Vector3.MoveTowards(MainAxis.position, _newPosition, Time.deltaTime * _currentMoveSpeed);

            // Distance is measured in x and y only, so a difference in z never blocks the snap.
            // Within SnapDistance the position jumps exactly to the target.
            if (Vector2.Distance(MainAxis.position, _newPosition) < SnapDistance)
            {
                MainAxis.position = _newPosition;
                IsMoving = false;

                if (!_isShaking)
                {
                    enabled = false;
                }
            }
        }

        if (_isShaking)
        {
            ShakeAxis.localPosition = Vector3.MoveTowards(ShakeAxis.localPosition, _nextShakePosition, Time.deltaTime * _shakeSpeed);

            // A shake point counts as reached within a fifth of the intensity, e.g. 0.1 for an
            // intensity of 0.5.
            if (Vector2.Distance(ShakeAxis.localPosition, _nextShakePosition) < _shakeIntensity / 5)
            {
                _shakeCount--;
                
                // With shakes = 3 the axis visits two random points, heads back to the base on the
                // next count and stops on the one after. With shakes = 1 it visits one random
                // point and then snaps back.
                if (_shakeCount <= 0)   // stop shaking
                {
                    _isShaking = false;
                    ShakeAxis.localPosition = new Vector3(_baseX, _baseY, ShakeAxis.localPosition.z);   // reset position

                    if(!IsMoving)
                    {
                        enabled = false;    // disable this component
                    }
                }
                else if(_shakeCount <= 1) {     // last position
                    _nextShakePosition = new Vector3(_baseX, _baseY, ShakeAxis.localPosition.z);
                }
                else
                {
                    DetermineNextShakePosition();
                }
            }            
        }
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// The target is this object's own position offset by x and y, with its z kept. A speed of zero
    /// or less falls back to MoveSpeed.
    /// </summary>
    public void Move(float x, float y, float speed = 0f)
    {
        if (speed > 0f)
            _currentMoveSpeed = speed;
        else
            _currentMoveSpeed = MoveSpeed;

        _newPosition = new Vector3(transform.position.x + x, transform.position.y + y, transform.position.z);
        IsMoving = true;
        enabled = true; // enable this component to trigger Update
    }

    public void SetPosition(Vector2 position)
    {
        Vector3 newPos = new Vector3(position.x, position.y, MainAxis.position.z);

        MainAxis.position = newPos;
    }

    public void Shake(float intensity, int shakes, float speed)
    {
        // enable this component to trigger Update
        enabled = true;

        _isShaking = true;
        
        _shakeCount = shakes;
        _shakeIntensity = intensity;
        _shakeSpeed = speed;

        DetermineNextShakePosition();
    }

    #endregion

    #region Private Functions

    private void DetermineNextShakePosition()
    {
        // Each axis gets an offset drawn from minus to plus the intensity around the base, while z
        // stays at the current local z.
        _nextShakePosition = new Vector3(_baseX + Random.Range(-_shakeIntensity, _shakeIntensity), _baseY + Random.Range(-_shakeIntensity, _shakeIntensity), ShakeAxis.localPosition.z);
    }

    #endregion
}
