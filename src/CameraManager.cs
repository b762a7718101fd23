/*
 * Drives the Cinemachine free-look rig from mouse and keyboard, eases this object toward the
 * selected unit's tile, and turns the distance from a focus transform to the camera into the depth
 * of field focus. Update handles input and focus each frame, and LateUpdate handles following. The
 * orbit values captured in Start are what ResetCamAxis restores.
 */
using UnityEngine;
using Cinemachine;
using UnityEngine.Rendering.PostProcessing;
using DG.Tweening;
using UnityEngine.Rendering;
using UnityEngine.InputSystem;

public class CameraManager : MonoBehaviour
{
    /// <summary>
    /// Single instance behind Cam; Awake destroys the game object of any later duplicate.
    /// </summary>
    private static CameraManager _cam;
    private DepthOfField cameraDepthOfField;

    [Header("Refs")]
    [SerializeField] private PostProcessVolume levelsVolume;
    [SerializeField] private PostProcessProfile processProfile;
    [SerializeField] private Transform camTranform;
    [SerializeField] private CinemachineFreeLook mainCamCnm;


    [Header("Read Only")]
    [SerializeField] private float camDistancePrev;
    [SerializeField] private float camDistanceCurr;
    /// <summary>
    /// Falls back to this object when SetDofTranformTarget gets null.
    /// </summary>
    [SerializeField] private Transform dofTransformTarget;
    [SerializeField] private Vector3 desiredPosition;
    [SerializeField] private float initalXaxisVal;
    [SerializeField] private float initalYaxisVal;

    [Header("Settings")]
    public float smooth = 10f;
    [SerializeField] private float camOrbitalFactorX = 0.4f;
    [SerializeField] private float camOrbitalFactorY = 0.8f;

    public static CameraManager Cam
    {
        get { return _cam; }
    }

    private void Awake()
    {
        if (_cam != null && _cam != this)
            Destroy(this.gameObject);
        else
            _cam = this;
        dofTransformTarget = this.transform;
        desiredPosition = this.transform.position;
    }

    private void Start()
    {
        processProfile = levelsVolume.sharedProfile;
        // Read in Start, after every Awake has run, so ResetCamAxis returns the rig to its
        // starting orbit.
        initalXaxisVal = mainCamCnm.m_XAxis.Value;
        initalYaxisVal = mainCamCnm.m_YAxis.Value;
    }

    public void ResetCamAxis()
    {
        mainCamCnm.m_XAxis.Value = initalXaxisVal;
        mainCamCnm.m_YAxis.Value = initalYaxisVal;
    }

    private void Update()
    {
        // Right mouse drag orbits, with vertical motion inverted on the Y axis.
        if (Mouse.current.rightButton.isPressed)
        {
            mainCamCnm.m_XAxis.Value += Mouse.current.delta.ReadValue().x * camOrbitalFactorX * RootManager.Rm.MouseSensitivity;
            mainCamCnm.m_YAxis.Value -= Mouse.current.delta.ReadValue().y * camOrbitalFactorY * RootManager.Rm.MouseSensitivity;
        }
        if(Keyboard.current.rightArrowKey.isPressed || Keyboard.current[Key.D].isPressed)
        {
            mainCamCnm.m_XAxis.Value += 5.0f * RootManager.Rm.KeyboardSensitivity;
        } else if (Keyboard.current.leftArrowKey.isPressed || Keyboard.current[Key.A].isPressed || Keyboard.current[Key.Q].isPressed)
        {
            mainCamCnm.m_XAxis.Value -= 5.0f * RootManager.Rm.KeyboardSensitivity;
        }
        if (Keyboard.current.upArrowKey.isPressed || Keyboard.current[Key.W].isPressed || Keyboard.current[Key.Z].isPressed)
        {
            // Per-frame step of 0.04 × 0.2 = 0.008 × keyboard sensitivity, against 5 × sensitivity
            // for X.
            mainCamCnm.m_YAxis.Value += 0.04f * RootManager.Rm.KeyboardSensitivity * 0.2f;
        }
        else if (Keyboard.current.downArrowKey.isPressed || Keyboard.current[Key.S].isPressed)
        {
            mainCamCnm.m_YAxis.Value -= 0.04f * RootManager.Rm.KeyboardSensitivity * 0.2f;
        }

        camDistanceCurr = Vector3.Distance(dofTransformTarget.position, camTranform.position);

        // Refocuses only after more than one unit of change: with prev 10, a reading of 10.8 is
        // ignored while 11.2 refocuses and becomes prev.
        if (Mathf.Abs(camDistanceCurr - camDistancePrev) > 1f)
        {
            camDistancePrev = camDistanceCurr;
            UpdateCameraDepthOfField(camDistanceCurr);
        }
    }

    /// <summary>
    /// Unscaled delta time keeps following while time scale is zero; with smooth 10 at 60 fps each
    /// frame closes about a sixth of the remaining gap.
    /// </summary>
    private void LateUpdate()
    {
        // Reapplied every frame, overriding other SetExternalTarget calls while a unit on a tile
        // is selected.
        if (GameManager.Gm.selectedUnit != null && GameManager.Gm.selectedUnit.Tile != null)
        {
            SetExternalTarget(GameManager.Gm.selectedUnit.Tile.transform.position);
        }

        // Request the interpolation
        transform.position = Vector3.Lerp(transform.position, new Vector3(desiredPosition.x, desiredPosition.y, desiredPosition.z), Time.unscaledDeltaTime * smooth);
    }

    public void SetExternalTarget(Vector3 externalPosition)
    {
        desiredPosition.x = externalPosition.x;
        desiredPosition.z = externalPosition.z;
        // Aims one unit above the given point.
        desiredPosition.y = externalPosition.y + 1.0f;
    }

    private void UpdateCameraDepthOfField(float distance)
    {
        levelsVolume.profile.TryGetSettings<DepthOfField>(out DepthOfField depthOfField);
        depthOfField.focusDistance.Override(distance);
    }

    public void SetDofTranformTarget(Transform t = null)
    {
        dofTransformTarget = t != null ? t : this.transform;
    }

    public void InitLevelCamPostion(Transform t)
    {
        // Fifty units back and twenty down along t's own forward and up axes.
        this.transform.position = t.position - t.forward * 50.0f - t.up * 20.0f;
    }
}
