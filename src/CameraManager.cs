/*
 * Drives an orbit camera for the 3D scene. The camera is a child of a target transform, so
 * rotating the target orbits the camera and moving the camera along its local Z zooms. The
 * singleton is created lazily with a placeholder camera, and SetModelSceneCamera supplies the
 * speeds, limits and saved viewpoints. Each frame, Update first calls ManualControl to smooth and
 * apply the pending delta fields, then ManualInputs to refill them from mouse, touch and keys.
 * RecenterView, SetPOV, SideView and the CenterView methods animate the target and camera with
 * DOTween while inputs stay locked until a completion callback unlocks them. In Preview and
 * ExternalViewer modes, rendering is frozen while nothing changes, and the target rotation can be
 * pushed into a skybox material.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;

public class CameraManager : MonoBehaviour
{

	#region -------------------------------------- INIT


	/// <summary>
	/// Backing field for the singleton; it stays null until Instance is first read.
	/// </summary>
	private static CameraManager instance;
	public static CameraManager Instance
	{
		get
		{
			// The error is only logged; the getter still creates and returns the manager.
			if(AbstractControler.IsGlobalMode) Debug.LogError("The Camera Manager should not be called in Global Mode");

			if( instance == null )
			{
				
				// Creation du CameraManager et de son referential
				GameObject go = new GameObject("CameraManager");
				// Creates a new scene object, so GameObject.Find("CameraManager") in Start finds
				// this object, provided no other object has that name.
				instance = go.AddComponent<CameraManager>();

				GameObject goTgtTransfo = new GameObject("CameraTarget");
				goTgtTransfo.transform.parent = go.transform;

				// The target must be set before SetCamera, because SetCamera parents the camera
				// under m_camTgtTransfo and measures m_viewDir from it.
				instance.SetCameraTargetTransform(goTgtTransfo.transform);

				// Creation de la camera "virtuelle" en attendant la premiere vraie camera
				GameObject goCam = new GameObject();
				goCam.name = "VoidCamera";
				// This disabled placeholder camera makes m_mainCamera and m_camTransfo non-null
				// before a real camera is given; a later SetCamera call moves the new camera under
				// the same target.
				Camera camCmpnt = goCam.AddComponent<Camera>();
				camCmpnt.enabled = false;
				instance.SetCamera(camCmpnt);

			}
			return instance;
		}
	}

	#endregion -------------------------------------

	#region -------------------------------------- VARIABLES


	private Camera m_mainCamera;
    [SerializeField]
	private Transform m_camTgtTransfo;      // Le transform de la target
	private Transform m_camTransfo;         // le Transform de la camera

    // Models
    private ModelSceneCamera m_currentCamMdl;
	private ModelSpeeds m_currentSpdMdl;    // le model des vitesses de la Camera courante
	private ModelLimits m_currentLimitsMdl;

    // Inputs
    private Vector2 m_orbitInputPos;          // Les derniere pos 2D du 1er doigt ou de la souris
	private Vector2 m_translateInputPos;      // Les derniere pos 2D du 2nd doigt ou de la souris
	private Vector2 m_RotateAxisInputPos;
	/// <summary>
	/// The finger distance in pixels from the previous two-finger zoom frame; 0 means no baseline
	/// has been recorded.
	/// </summary>
	private float m_ZoomInputPos;           // La derniere distance calculenpour les 2 doigts

    private Vector2 m_firstClickPos;
    /// <summary>
    /// Compared with the current count in ManualInputs to detect press, drag and release
    /// transitions between frames.
    /// </summary>
    private int m_LastNumberOfTouches;       // Le nombre de doigts pressé précédemment

    //Manual
    private float m_deltaAzimut;            // Variation calculée d'Azimuth d'aprés les inputs
    private float m_deltaElev;              // Variation calculée d'Elevation d'aprés les inputs
    private float m_deltaZoom;              // Variation calculée de Zoom d'aprés les inputs
    private float m_deltaHztl;              // Variation calculée de Translation horizontale d'aprés les inputs
    private float m_deltaVrtl;              // Variation calculée de Translation verticale d'aprés les inputs
    private float m_deltaFwd;               // Variation calculée de Translation avant/arriere d'aprés les inputs
    private float m_deltaCtrlHztl;          // Variation calculée pour la cam control dans les controles sur le plan horizontales
    private float m_deltaCtrlVrtl;          // Variation calculée pour la cam control dans les controles sur le plan vertical
    private float m_deltaCtrlFwd;           // Variation calculée pour la cam control dans les controles sur le plan avant
    /// <summary>
    /// m_camW and m_camH are the world-space width and height of the view at the target distance; 0
    /// means they are not computed yet, which makes the translate methods call CalcCamSizes.
    /// </summary>
    private float m_camW;                   // Taille calculée du champ de vison horizontalement en fonction de l'Azimuth et de l'Elevation
    private float m_camH;                   // Taille calculée du champ de vison verticalement en fonction de l'Azimuth et de l'Elevation

	// Camera Tweener
    public List<KeyCode> ListOfKeyCode;
    private Tweener m_camPosTweener;        // le Tweener de la Camera
    private Tweener m_tgtPosTweener;        // le Tweener de la target

	// Auto control
    private float m_autoRotationSpeed;      // la vitesse de rotation auto

    // Camera HUD control
    private float m_worldAzimut;
    private float m_worldElevation;
    private float m_worldZoom;

    // Animations
    private float m_maxAnimTime;            // Temps de l'animation de déplacement
    private Vector3 m_viewDir;
    private Vector3 m_newViewDir;
    private Vector3 m_newTargetPos;
    /// <summary>
    /// Index into m_currentCamMdl.m_cameraPositions of the viewpoint RecenterView animates to; it
    /// is reset to 0 by each SetModelSceneCamera.
    /// </summary>
    private int m_camPosIndex;              // Index de la targetPosition actuelle
	public Vector3	m_tweenParams;

    // Locks Mouvement
    private bool m_inputsLocked;            // true si on applique un Tweener sur la cam, on ne peut alors rien faire de plus
	/// <summary>
	/// Set on a one-finger press and cleared as soon as the pointer moves, so on release it tells a
	/// plain click from a drag.
	/// </summary>
	private bool m_hasClicked;
	private bool m_onUILock;
	private bool m_usingSliderLock;
	public bool m_onDragWindowUILock;
    public bool m_onGizmoSelected;
	private bool m_lockCameraTweener;

    // Var controle manuel
    private bool m_IsClickOnComponent;
	private bool m_IsClickCtrlFirst;
	private bool m_IsManualRotating;

	//Relative rotation
	private bool m_attachedToObj;
    /// <summary>
    /// The object whose position plus m_targetOffset becomes the target each frame while
    /// m_attachedToObj is set.
    /// </summary>
    private Transform m_attachedObject;

    /// <summary>
    /// When attached, this is the offset from m_attachedObject; edits to the target in editor mode
    /// and in CenterViewOn rewrite it so that LookAtTarget does not snap the target back.
    /// </summary>
    private Vector3 m_targetOffset;

	/// <summary>
	/// Editor-mode gate for one-finger orbit: it is set only when the press starts outside the
	/// editor tree view, and cleared on release.
	/// </summary>
	private bool m_canDrag;

    private GameObject RelativeRotation;
	private GameObject AbsoluteRotation;

	/// <summary>
	/// Used only as a flag: non-null while a temporary RelativeRotation pivot is in use for the
	/// current left-button drag.
	/// </summary>
	private Transform m_PreviouscamTgtTransfo;

    private Material _skyboxMaterial;

    // const pour le controle au doigts
    private const float c_orbitSpeed = 4;
    private const float c_translateSpeed = 100;

    // clamps des animations en fonction de leur longueur
    private const float MAX_DISPLACEMENT_TIME = 3.0f;

    private GameObject goCameraManager;
    [SerializeField]
    private GameObject goCameraTarget;
    //

    private float DPI = 96;

    private CameraClearFlags _cameraClearFlags;
    private int _cullingMaskCamera;
    /// <summary>
    /// When true, CheckWhenToFreezeCam runs at the end of every Update that reaches it.
    /// </summary>
    private bool _camFreezeActive = true;
    private bool _isCamFreeze = false;

    /// <summary>
    /// Any key in this list held down counts as user activity in IsKeyPress and prevents or ends
    /// the render freeze.
    /// </summary>
    private List<KeyCode> _shortCut = new List<KeyCode>()
        { KeyCode.W, KeyCode.E, KeyCode.R, KeyCode.Y, KeyCode.X, KeyCode.F, KeyCode.L, KeyCode.Q,
        KeyCode.Z, KeyCode.C, KeyCode.S, KeyCode.LeftShift, KeyCode.LeftControl, KeyCode.LeftShift,
         KeyCode.Z, KeyCode.Y, KeyCode.A, KeyCode.D, KeyCode.PageUp, KeyCode.PageDown, KeyCode.UpArrow,
         KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.Escape, KeyCode.Tab };

    #endregion ---------------------

    #region ----------------------------------------------------------- START/UPDATE

    /// <summary>
    /// Caches the main camera's clear flags and culling mask so that UnFreezeCamRender can restore
    /// them after a freeze sets both to nothing.
    /// </summary>
    private void Awake()
    {
        if (Camera.main != null)
        {
            _cullingMaskCamera = Camera.main.cullingMask;
            _cameraClearFlags = Camera.main.clearFlags;
        }
        _isCamFreeze = false;
    }

    public void Start()
    {
        // The screen DPI converts finger distances from pixels to inches; ManualInputs divides by
        // it.
        DPI = Screen.dpi;
        // Only when Screen.dpi reports 192 at exactly 2736x1824 is DPI replaced by 267; a DPI of
        // 267 then disables the whole mouse and keyboard block in ManualInputs.
        if(DPI == 192 && (Screen.currentResolution.width == 2736 && Screen.currentResolution.height == 1824))
        {
            DPI = 267;
        }

        // Both objects are found by name and later used to reparent the target under temporary
        // rotation pivots and back.
        goCameraManager = GameObject.Find("CameraManager");
        goCameraTarget = GameObject.Find("CameraTarget");
        // AbsoluteRotation is never null after Start; ManualControl requires it to be non-null
        // before it rotates the target directly.
        AbsoluteRotation = new GameObject("TemporyAbsoluteRotation");
    }

    void Update()
    {
        // Nothing runs until a camera exists and the controller reports its 3D object list as
        // initialised.
        if (m_mainCamera == null || !AbstractControler.AbstractInstance.IsObject3DListInit())
        {
            return;
        }

        if(Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            Ray ray = m_mainCamera.ScreenPointToRay(Input.mousePosition);
            // The ray reaches as far as the far clip plane; a press on any collider marks the
            // click as on a component, which allows ManualControl to orbit around the hit point.
            if(Physics.Raycast(ray, out hit, m_mainCamera.farClipPlane))
            {
                m_IsClickOnComponent = true;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Releasing the left button stops orbit, pan and axis rotation at once instead of
            // letting them decay, and ends control-roll mode.
            CursorSetter.ChangeCursor(CursorSetter.CursorType.Standard);
            m_IsClickOnComponent = false;
			m_IsClickCtrlFirst = false;
			m_IsManualRotating = false;
            m_deltaAzimut = 0f;
            m_deltaElev = 0f;
            m_deltaHztl = 0;
            m_deltaVrtl = 0;
            m_deltaFwd = 0;
            m_deltaCtrlHztl = 0;
            m_deltaCtrlVrtl = 0;
        }
        // A fresh Control press discards any roll left over from an earlier control-drag.
        if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl))
        {
            m_deltaCtrlFwd = 0f;
        }

        // With no model, or while tweeners are locked, running animations are paused rather than
        // killed, so SetLockCamTweenerAll(false) can resume them; the freeze check is skipped in
        // this case too.
        if(m_currentCamMdl == null || m_lockCameraTweener)
		{
			if(m_camPosTweener != null) m_camPosTweener.Pause ();
			if(m_tgtPosTweener != null) m_tgtPosTweener.Pause ();
           
            return;
        }

        // While an animation holds the input lock, neither manual input nor delta application
        // runs, so the tween alone moves the camera.
        if (!m_inputsLocked)
        {
			// Re-centring on the attached object happens before ManualControl, so manual deltas
			// are applied on top of the followed position in the same frame.
			if (m_attachedToObj)
			{
				LookAtTarget();
			}
			
			// Deltas gathered by ManualInputs in the previous frame are applied here, before this
			// frame's inputs are read.
			ManualControl();

            if (!m_onUILock && !m_usingSliderLock && !m_onDragWindowUILock && !m_onGizmoSelected)
            {
                // controle manuel a la souris
                ManualInputs();
            }
            else 
            {
                // On continue à mettre à jour les valeurs même si on est sur l'UI, pour gérer correctement le
                // OnUp du ScrollView, sinon, il ignore le premier input que l'on fait sur le scene manager, ou l'orbite...
                m_LastNumberOfTouches = 0;
                m_deltaZoom = 0;
                m_ZoomInputPos = 0;
            }
        }

        // The freeze check runs even when inputs are locked, and IsCamMove reports that lock as
        // camera movement.
        if (_camFreezeActive)
        {
            CheckWhenToFreezeCam();
        }
	}


    #endregion --------------------

    #region ------------------------------------------------------------- SCENEMANAGER_API



    // Set le Model avec lequel on veut travailler
    public void SetModelSceneCamera(ModelSceneCamera camMdl, bool isDefaultState = false)
	{
		
		// Switching models resets the viewpoint index to 0; ConfigureCamera receives m_mainCamera
		// by reference and may replace it.
		m_currentCamMdl = camMdl;
		m_camPosIndex = 0;

		// La Camera
		m_currentCamMdl.ConfigureCamera( ref m_mainCamera );

		// Les vitesses & limites
		m_currentSpdMdl = m_currentCamMdl.Speeds;
		m_currentLimitsMdl = m_currentCamMdl.Limits;

		// Si la cam est en perspective, je track le fov actuel
		if ( !m_mainCamera.orthographic )
		{
			// Perspective cameras only: the limits model receives the current field of view, while
			// orthographic cameras leave it unchanged.
			m_currentLimitsMdl.SetCamFov( m_mainCamera.fieldOfView );
		}

        // Si on n'a ni position ni target, on recentre automatique ou on set un point de vu par défaut pour pas perdre la camera
        if (camMdl.m_cameraPositions == null || camMdl.m_cameraPositions.Count == 0)
        {
            // The exact origin target and the local (0,0,-5) camera are the state left by
            // SetCamera and ResetCamera, so this branch frames a freshly created camera. Example:
            // pan X from -10 to 30 gives x = 10, and a max zoom of 50 places the camera at local z
            // = -20 with m_worldZoom = 20.
            if (m_camTgtTransfo.transform.position == new Vector3(0, 0, 0) && m_camTransfo.transform.localPosition == new Vector3(0.0f, 0.0f, -5))
            {
                ModelLimits limitModel = AbstractControler.AbstractInstance.GetCurrentModelLimits();

                float x = (limitModel.GetPanXmin() + limitModel.GetPanXmax()) / 2;
                float y = (limitModel.GetPanYmin() + limitModel.GetPanYmax()) / 2;
                float z = (limitModel.GetPanZmin() + limitModel.GetPanZmax()) / 2;

                m_camTgtTransfo.transform.position = new Vector3(x, y, z);
                m_camTransfo.transform.localPosition = new Vector3(m_camTransfo.transform.localPosition.x, m_camTransfo.transform.localPosition.y, -limitModel.GetMaxZoom()  * 0.4f);
                m_worldZoom = -m_camTransfo.transform.localPosition.z;
            }
            else
            {
                // With no saved positions, RecenterView either asks the controller to center on
                // the model limits, plays SideView("1"), or only broadcasts the end of movement,
                // depending on the mode and on isDefaultState.
                RecenterView(isDefaultState);
            }
        }
        else
        {
            RecenterView(isDefaultState);
        }

        // Si le max zoom a changé, on l'update
        m_currentSpdMdl.UpdateZoomSpeed( ModelLimits.m_orbitLimitZ[1] - ModelLimits.m_orbitLimitZ[0] );

		// Autorotation
		if(m_currentCamMdl.m_autoCameraRotation != null)
		{
			// m_autoCameraRotation is nullable: true takes the model's speed when speeds exist,
			// false stops rotation, and null keeps the previous model's speed.
			if(m_currentCamMdl.m_autoCameraRotation == true)
			{
				if(m_currentCamMdl.m_speeds != null)
				{
					m_autoRotationSpeed = m_currentCamMdl.m_speeds.m_autoRotation;
				}
			}
            else
            {
                m_autoRotationSpeed = 0;
            }
		}
	}

    public bool HasCameraPosition()
    {
        return m_currentCamMdl != null && m_currentCamMdl.m_cameraPositions != null && m_currentCamMdl.m_cameraPositions.Count > 0;
    }

    public bool IsCameraManualyRotating()
    {
        return m_IsManualRotating;
    }

	// dans ControlerViewer.cs pour récupérer la caméra et convertir les coordonnées 3D -> 2D
	public GameObject GetMainCamera()
	{
		// Throws if no camera has been set, because the property is read from m_mainCamera.
		return m_mainCamera.gameObject;
	}

	// Pour indiquer le Target Transform
	public void SetCameraTargetTransform(Transform t)
	{
		m_camTgtTransfo = t;
	}

	// Permet de definir la camera necessaire à l'application JupiterAR
	public void SetCamera(Camera cam)
	{
		m_mainCamera = cam;
		m_camTransfo = cam.transform;
		// Parenting the camera under the target makes its local position the orbit offset; local
		// (0,0,-5) puts it 5 units behind the target along the target's forward axis.
		m_camTransfo.parent = m_camTgtTransfo;
		m_camTransfo.localPosition = new Vector3(0, 0, -5);
		// m_viewDir is the camera-to-target vector that CalcAnimParams measures the polar arc
		// from.
		m_viewDir = m_camTgtTransfo.position - m_camTransfo.position;
	}

	// reset l'emplacement de la camera 
	public void ResetCamera()
	{
		if(m_camTgtTransfo != null && m_camTransfo != null)
		{
			m_camTgtTransfo.position = new Vector3(0, 0, 0);
			// The view direction is measured before the camera is reset, so it uses the camera's
			// previous world position against the new origin target.
			m_viewDir = m_camTgtTransfo.position - m_camTransfo.position;
			m_camTransfo.localPosition = new Vector3(0, 0, -5);
		}
	}

	// recupere la position de la camera 
	public Vector3 GetCamPos ()
	{
		return m_camTransfo.position; 
	}

	// recupere la rotation de l'objet (par rapport à la camera)
	public Vector3 GetCamRelativePos()
	{
		// These are the target's local Euler angles, that is the orbit rotation relative to its
		// current parent, not a position.
		return m_camTgtTransfo.localEulerAngles;  
	}

	// recupere le zoom (par rapport à la camera)
	public float GetCamRelativeZoom()
	{
		// The camera sits behind the target, so this is normally negative, e.g. -12 for a camera
		// 12 units away.
		return m_camTransfo.localPosition.z;  
	}

	// recupere la position de la target de la camera 
	public Vector3 GetTgtPos ()
	{
		return m_camTgtTransfo.position; 
	}

    // Animation instantanéee. Le point d'arrivé est calculé et la camera y va directement
    public void DirectAnimation( ModelSceneCameraPosition camPosMdl )
	{
		
		// Killing without completing skips the old tweens' OnComplete callbacks, so they cannot
		// unlock inputs or broadcast partway through the new move.
		if(m_camPosTweener != null) m_camPosTweener.Kill(false);
		if(m_tgtPosTweener != null) m_tgtPosTweener.Kill(false);

        float durationForCamMove = Vector3.Distance(m_camTransfo.position, camPosMdl.m_cameraPosition) / m_currentSpdMdl.m_autoDisplacement;
        float durationForTgtMove = Vector3.Distance(m_camTgtTransfo.position, camPosMdl.m_targetPosition) / m_currentSpdMdl.m_autoDisplacement;
        // Both moves share the longer duration so they arrive together. Example: the camera is 10
        // units away, the target 4, and m_autoDisplacement is 5, giving max(2, 0.8) = 2 seconds.
        float animTime = Mathf.Max(durationForCamMove, durationForTgtMove);

        // passer les positions cam + tgt
        // Creation des Move Tweener
        m_camPosTweener = m_camTransfo.DOMove(camPosMdl.m_cameraPosition, animTime, false).SetAs(new TweenParams().SetEase(Ease.InOutQuad).OnComplete(UnlockInputs));
        // The camera tween ends by calling UnlockInputs, which reorients the target for direct
        // transitions; the target tween ends by broadcasting the end of movement.
        m_tgtPosTweener = m_camTgtTransfo.DOMove(camPosMdl.m_targetPosition, animTime, false).SetAs(new TweenParams().SetEase(Ease.InOutQuad).OnComplete(CameraMouvementComplete));
    }

	// Animation polaire. Different Easing en fonction de la dispersion des points
	public void PolaireAnimation( ModelSceneCameraPosition camPosMdl )
	{

        if (m_camPosTweener != null) m_camPosTweener.Kill(false);
        if (m_tgtPosTweener != null) m_tgtPosTweener.Kill(false);
		
		// When attached, the saved m_targetPosition acts as an offset set by RecenterView, so the
		// destination follows the object's current position.
		if (m_attachedObject)
		{
            m_newTargetPos = (m_attachedObject.position + m_targetOffset);
		}
		else
		{
			m_newTargetPos = camPosMdl.m_targetPosition;
		}
		CalcAnimParams();

        // For polar transitions m_cameraPosition holds Euler angles for the target's rotation, not
        // a world position; this tween is the only one that calls UnlockInputs.
        m_camPosTweener = m_camTgtTransfo.DORotate(camPosMdl.m_cameraPosition, m_maxAnimTime, RotateMode.Fast).SetAs(new TweenParams().SetEase(Ease.InOutCubic).OnComplete(UnlockInputs));

		float vZ = camPosMdl.m_cameraZoom;

		if(AbstractControler.IsPreviewMode || AbstractControler.IsExternalViewerMode)
		{
			// A ratio of -1 means no stored aspect. Otherwise the zoom scales by stored ratio over
			// current aspect: ratio 1.78 on a 1.33 screen multiplies the zoom by about 1.33, so -6
			// becomes -8, clamped to plus or minus the max zoom.
			if(camPosMdl.m_ratio != -1)
			{
				vZ = camPosMdl.m_ratio / Camera.main.aspect;
				vZ = Mathf.Clamp(camPosMdl.m_cameraZoom * vZ, -m_currentLimitsMdl.GetMaxZoom(), m_currentLimitsMdl.GetMaxZoom());
			}
		}
        // encapsulate change to Anim Type
        m_camPosTweener = m_camTransfo.DOLocalMoveZ(vZ, m_maxAnimTime, false).SetEase(Ease.InOutCubic);
		m_camPosTweener.Play ();

        // The target moves over the same m_maxAnimTime, and its completion broadcasts the end of
        // the camera movement.
        m_tgtPosTweener = m_camTgtTransfo.DOMove(m_newTargetPos, m_maxAnimTime, false).SetAs(new TweenParams().SetEase(Ease.InOutCubic).OnComplete(CameraMouvementComplete));
    }


	// Forward/Rewin sur les targetPositions du model Camera avec reset du zoom
	public void ChangePOV(int delta)
	{
		
		int index = m_camPosIndex + delta;

		// Wraps around both ends. Example: with 3 positions, index 0 and delta -1 give 2, and
		// index 2 and delta +1 give 0; the model must hold at least one position.
		if(index < 0) index = m_currentCamMdl.m_cameraPositions.Count - 1;
		else if(index >= m_currentCamMdl.m_cameraPositions.Count) index = 0;

		SetPOV(index);
	}


	// Set un point de vue precis
	public void SetPOV(int index, bool force = false)
	{

		// Out-of-range indices are clamped rather than wrapped.
		index = Mathf.Clamp(index, 0, m_currentCamMdl.m_cameraPositions.Count - 1);

		// The non-short-circuit | evaluates both operands; the view is recentered only when the
		// index changes or force is set.
		if (index != m_camPosIndex | force)
		{
			m_camPosIndex = index;
			RecenterView();
		}

	}


	// Recenter (& zoom) sur le model courant
	public void RecenterView(bool forceSideView = false)
	{

		// With no position list at all, any attachment is dropped and framing is left to the
		// controller's model limits.
		if (m_currentCamMdl.m_cameraPositions == null)
		{
            m_attachedToObj = false;
            m_attachedObject = null;
            m_targetOffset = Vector3.zero;
            AbstractControler.AbstractInstance.CenterViewOnModelLimits();
            return;
		}

		if(m_currentCamMdl.m_cameraPositions.Count > 0)
		{


			ModelSceneCameraPosition posMdl = m_currentCamMdl.m_cameraPositions[ m_camPosIndex ];

			// Si la pos contient un targetObjectname -> CreatObserver dessus
			if(posMdl.m_targetObjectName != string.Empty)
			{

				// On le recupere
				m_attachedToObj = true;
                // The object must exist under "SceneObjects", otherwise Find returns null and
                // reading .transform throws; its m_targetPosition becomes the offset from that
                // object.
                m_attachedObject = GameObject.Find("SceneObjects/" + posMdl.m_targetObjectName).transform;
                m_targetOffset = posMdl.m_targetPosition;

			}
			else
			{
                m_attachedToObj = false;
                m_attachedObject = null;
                m_targetOffset = Vector3.zero;
            }



			// Selon le type d'anim
			switch ( m_currentCamMdl.TransitionTypeValue )
			{
				case ModelSceneCamera.TransitionType.direct:
					DirectAnimation(posMdl);
					break;

				case ModelSceneCamera.TransitionType.polaire:
					// A polar move started during another animation first clears the lock and
					// refreshes m_viewDir from the current positions.
					if(m_inputsLocked == true)
					{
						m_inputsLocked = false;
						m_viewDir = m_camTgtTransfo.position - m_camTransfo.position;
					}
					PolaireAnimation(posMdl);
					break;
			}

			// On locke les inputs sauf si...
			LockInputs();
		}
		else 
		{
			// An empty position list frames the model from the front in model-viewer mode or when
			// forced; otherwise nothing moves and only the end-of-movement message is sent, with
			// inputs left unlocked.
			if (AbstractControler.IsModelViewerMode || forceSideView) // ModelViewer
			{
				SideView("1");
			}
			else // ModelMaker
            {
                m_attachedToObj = false;
                m_attachedObject = null;
                m_targetOffset = Vector3.zero;
                Messenger.Broadcast("_ON_CAMERA_END_MOUVEMENT_");
            }           
		}

	}

    public void CenterViewOn( Vector3 tgt )
    {

        LockInputs();

        // Au cas où
        if (m_camPosTweener != null) m_camPosTweener.Kill(false);
        if (m_tgtPosTweener != null) m_tgtPosTweener.Kill(false);

        m_newTargetPos = tgt;
        if (m_attachedToObj)
        {
            // Keeps the attachment consistent: after the move, LookAtTarget recomputes the same
            // point from the object plus this offset.
            m_targetOffset = tgt - m_attachedObject.position;
        }

        Vector3 camPos = m_camTransfo.position;
        // The camera position is raised to 5 units above the new target, so m_newViewDir always
        // has a downward component of 5.
        camPos.y = m_newTargetPos.y + 5.0f; // trick, sinon les coords spheriques ne fonctionnent plus
        m_newViewDir = tgt - camPos;
        CalcAnimParams();

        // encapsulate change to Anim Type
        m_tgtPosTweener = m_camTgtTransfo.DOMove(m_newTargetPos, m_maxAnimTime, false).SetAs(new TweenParams().SetEase(Ease.InOutCubic).OnComplete(() => { CameraMouvementComplete(); UnlockInputs(); }));
    }

    public void CenterViewOnSelection(Bounds bds)
    {
        LockInputs();

        // Au cas où
        if (m_camPosTweener != null) m_camPosTweener.Kill(false);
        if (m_tgtPosTweener != null) m_tgtPosTweener.Kill(false);
        
        //Zoom calcul
        Vector3 currentSizeVector = bds.max - bds.min;
        // The distance is chosen so that 80% of the largest extent fills half the field-of-view
        // angle. Example: bounds of 10x4x2 give 8; with a 60° FOV, tan 30° is about 0.577, so the
        // camera ends 13.86 units back.
        float targetSize = Mathf.Max(currentSizeVector.x, currentSizeVector.y, currentSizeVector.z) * 0.8f;
        float targetZoom = targetSize / (Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad));
        
        // encapsulate change to Anim Type
        m_tgtPosTweener = m_camTgtTransfo.DOLocalMove(bds.center, 0.5f, false).SetAs(new TweenParams().SetEase(Ease.InOutCubic).OnComplete(() => { CameraMouvementComplete(); UnlockInputs(); }));
        // The field ends up holding the zoom tween, while the unlock callback stays on the target
        // move above; neither this zoom nor the fit above is clamped to the zoom limits.
        m_tgtPosTweener = m_camTransfo.DOLocalMoveZ(-targetZoom, 0.5f, false).SetEase(Ease.InOutCubic);
    }

	// set the view on one side (from keyboard or from screenshot)
	public void SideView(string str = "")
	{
		// The framed box is centred between the pan limits, but its size is taken from the pan
		// maxima alone.
		float x = (m_currentLimitsMdl.GetPanXmin() + m_currentLimitsMdl.GetPanXmax()) / 2;
		float y = (m_currentLimitsMdl.GetPanYmin() + m_currentLimitsMdl.GetPanYmax()) / 2;
		float z = (m_currentLimitsMdl.GetPanZmin() + m_currentLimitsMdl.GetPanZmax()) / 2;

		Bounds targetLimits = new Bounds(new Vector3(x,y,z), new Vector3(m_currentLimitsMdl.GetPanXmax(),
		                                                                 m_currentLimitsMdl.GetPanYmax(),
		                                                                 m_currentLimitsMdl.GetPanZmax()));

		LockInputs();

		// Au cas où
		if (m_camPosTweener != null) m_camPosTweener.Kill(false);
		if (m_tgtPosTweener != null) m_tgtPosTweener.Kill(false);

		Vector3 currentSizeVector = targetLimits.max - targetLimits.min;
		// The largest extent times 2.7/2, that is 1.35, is fitted to half the FOV. Example: an
		// extent of 20 gives 27; with a 60° FOV that is 46.8 units, clamped to a max zoom of 40.
		float targetSize = Mathf.Max(currentSizeVector.x, currentSizeVector.y, currentSizeVector.z) * 2.7f;
		
		targetSize = targetSize / 2;
	
		float targetZoom = (targetSize) / ( Mathf.Tan(Camera.main.fieldOfView / 2 * Mathf.Deg2Rad));
		targetZoom = Mathf.Clamp(targetZoom, -m_currentLimitsMdl.GetMaxZoom(), m_currentLimitsMdl.GetMaxZoom());
		
		Vector3 newEulerAngles = new Vector3(0,0,0);
        Vector3 newcamEulerAngles = new Vector3(0, 0, 0);

        // A held number key is tested before the string in each branch and earlier branches win;
        // with no key and an unmatched string, the front view (0,0,0) is used.
        if (Input.GetKey(KeyCode.Alpha1) || str == "1")
		{
			newEulerAngles = new Vector3(0, 0, 0);
		}
		else if (Input.GetKey(KeyCode.Alpha2) || str == "2")
		{
			newEulerAngles = new Vector3(0, 180, 0);
		}
		else if (Input.GetKey(KeyCode.Alpha3) || str == "3")
		{
			newEulerAngles = new Vector3(0, -90, 0);	
		}
		else if (Input.GetKey(KeyCode.Alpha4) || str == "4")
		{
			newEulerAngles = new Vector3(0, 90, 0);		
		}else if (Input.GetKey(KeyCode.Alpha5) || str == "5")
		{
			newEulerAngles = new Vector3(90, 0, 0);
		}
		else if (Input.GetKey(KeyCode.Alpha6) || str == "6")
		{
			newEulerAngles = new Vector3(-90, 0, 0);
		}
        else if (Input.GetKey(KeyCode.Alpha7) || str == "7")
        {
            newEulerAngles = new Vector3(0, -45, 0);

        }
        else if (Input.GetKey(KeyCode.Alpha8) || str == "8")
        {
            newEulerAngles = new Vector3(0, 45, 0);

        }
        else if (Input.GetKey(KeyCode.Alpha9) || str == "9")
        {
            newEulerAngles = new Vector3(0, -135, 0);

        }
        else if (Input.GetKey(KeyCode.Alpha0) || str == "0")
        {
            newEulerAngles = new Vector3(0, 135, 0);

        }
        else if (str == "modelViewerView")
        {
			newEulerAngles = new Vector3(30, -45, 0);
        }
        else if (str == "currentRotationCam")
        {
            // Takes the camera's world rotation as the new local rotation of the target.
            newEulerAngles = m_camTransfo.transform.rotation.eulerAngles;
        }

        // encapsulate change to Anim Type
        m_tgtPosTweener = m_camTgtTransfo.DOLocalMove(targetLimits.center, 0.5f, false).SetAs(new TweenParams().SetEase(Ease.InOutCubic).OnComplete(() => { CameraMouvementComplete(); UnlockInputs(); }));
        // Every tween lasts 0.5 s; the camera's local rotation is set back to identity, so the
        // view direction comes only from the target rotation.
        m_tgtPosTweener = m_camTgtTransfo.DOLocalRotate(newEulerAngles, 0.5f, RotateMode.Fast).SetAs(new TweenParams().SetEase(Ease.InOutCubic).OnComplete(CameraMouvementComplete).OnComplete(UnlockInputs));
        m_tgtPosTweener = m_camTransfo.DOLocalRotate(newcamEulerAngles, 0.5f, RotateMode.Fast).SetAs(new TweenParams().SetEase(Ease.InOutCubic).OnComplete(CameraMouvementComplete).OnComplete(UnlockInputs));
        m_tgtPosTweener = m_camTransfo.DOLocalMoveZ(-targetZoom, 0.5f, false).SetEase(Ease.InOutCubic);
    }

    public void CenterViewOnAll(Bounds bds)
    {

        LockInputs();

        // Au cas où
        if (m_camPosTweener != null) m_camPosTweener.Kill(false);
        if (m_tgtPosTweener != null) m_tgtPosTweener.Kill(false);

        // Ajout multi-objet
        // recupere la taille des plans de clippings debut et fin
        Vector3 currentSizeVector = bds.max - bds.min;
        // This framing uses 1.5 times the largest extent and is clamped to the zoom limits.
        // Example: an extent of 6 gives 9; with a 60° FOV that is about 15.6 units.
        float targetSize = Mathf.Max(currentSizeVector.x, currentSizeVector.y, currentSizeVector.z) * 1.5f;

        // recupere la position pour le depart et l'arrivee de la camera
        float targetZoom = targetSize / (Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad));
        targetZoom = Mathf.Clamp(targetZoom, -m_currentLimitsMdl.GetMaxZoom(), m_currentLimitsMdl.GetMaxZoom());

        // encapsulate change to Anim Type
        m_tgtPosTweener = m_camTgtTransfo.DOLocalMove(bds.center, 0.5f, false).SetAs(new TweenParams().SetEase(Ease.InOutCubic).OnComplete(() => { CameraMouvementComplete(); UnlockInputs(); }));
        m_tgtPosTweener = m_camTransfo.DOLocalMoveZ(-targetZoom, 0.5f, false).SetEase(Ease.InOutCubic);
    }

    void LookAtTarget()
	{
		Vector3 posSave = m_camTransfo.position;
		// The camera's world position is saved first, so the angles describe the view from where
		// the camera was, while the target jumps to the object.
		m_camTgtTransfo.position = m_attachedObject.position + m_targetOffset;
		m_viewDir = m_camTgtTransfo.position - posSave;
		
		Utils.CalcAnglesFromViewDir( m_viewDir, out m_worldAzimut, out m_worldElevation, out m_worldZoom );
		
		// The distance is kept between the model's min and max zoom before the target rotation and
		// the camera's local Z are rebuilt from it.
		m_worldZoom = Mathf.Clamp( m_worldZoom, m_currentLimitsMdl.GetMinZoom(), m_currentLimitsMdl.GetMaxZoom() );
		
		m_tweenParams = new Vector3( m_worldElevation, m_worldAzimut, m_worldZoom );
		
		Quaternion targetRot = Quaternion.Euler( new Vector3( m_tweenParams.x, m_tweenParams.y, 0 ) );
		
		m_camTgtTransfo.rotation = targetRot;
		m_camTransfo.localPosition = new Vector3(0,0,-m_tweenParams.z);
	}

	public void Orbit( Vector2 inputValue )
	{

		// Azimuth uses the Y component of the orbit speed and elevation the X component. Example:
		// a 100 px drag on a 1000 px wide screen at speed 1 with dt 0.016 adds 100*360/1000*0.016,
		// about 0.58°.
		m_deltaAzimut += inputValue.x * ( m_currentSpdMdl.m_manualOrbitSpeed.y * 360f ) / Screen.width * Time.deltaTime;
		m_deltaElev += -inputValue.y * ( m_currentSpdMdl.m_manualOrbitSpeed.x * 360f ) / Screen.height * Time.deltaTime;
	}

	public void TranslateView( Vector2 inputValue )
	{

		// Calc nvo cam tw1
		if ( m_camW == 0f || m_camH == 0f ) CalcCamSizes();

		m_deltaHztl += inputValue.x * ( m_currentSpdMdl.m_manualTranslate.x * m_camW ) / Screen.width;
		m_deltaVrtl += -inputValue.y * ( m_currentSpdMdl.m_manualTranslate.y * m_camH ) / Screen.height;
	}

    public void RotateAxisView(Vector2 inputValue)
    {
        // Unlike its siblings this assigns rather than accumulates, so only the latest drag step
        // is applied. Example: 10 px at speed 1 on a 1000 px screen gives 3.25° of roll.
        m_deltaCtrlFwd = inputValue.x * 0.05f * (m_currentSpdMdl.m_manualTranslate.x * 6500f) / Screen.width;
    }

    public void TranslateForward(float inputValue)
    {

        if (m_camW == 0f) CalcCamSizes();

        // The keyboard passes ±300: with speed 1, m_camW of 20 and a 1000 px width, that gives
        // 300*0.05*20/1000 = 0.3 units per frame.
        m_deltaFwd += inputValue * 0.05f * (m_currentSpdMdl.m_manualTranslate.z * m_camW) / Screen.width;
    }

    public void TranslateSlideWays(float inputValue)
    {

        if (m_camH == 0f) CalcCamSizes();

        // The sideways step is scaled by the view height m_camH even though it is divided by the
        // screen width.
        m_deltaHztl += inputValue * 0.05f * (m_currentSpdMdl.m_manualTranslate.x * m_camH) / Screen.width;
    }

    public void TranslateUpandDown(float inputValue)
    {

        if (m_camW == 0f) CalcCamSizes();

        m_deltaVrtl += inputValue * 0.05f * (m_currentSpdMdl.m_manualTranslate.y * m_camW) / Screen.width;
    }

    public void RotateAxisUpandDown(float inputValue)
    {
        // The arrow keys pass ±10; at speed 1 on a 1000 px screen, each frame adds 3.25° of pitch
        // around the target's X axis.
        m_deltaCtrlVrtl += inputValue * 0.05f * (m_currentSpdMdl.m_manualTranslate.y * 6500f) / Screen.width;
    }

    public void RotateAxisSlideWays(float inputValue)
    {
        m_deltaCtrlHztl += inputValue * 0.05f  * (m_currentSpdMdl.m_manualTranslate.y * 6500f) / Screen.width;
    }

    public void Zoom( float inputValue )
	{
		// Replaces any earlier value; ManualInputs clears it each frame with no touch input, and
		// ManualControl turns it into a camera Z step.
		m_deltaZoom = inputValue;
	}


    private void RelativeRotationOnMousePointer()
    {
        // The pivot is created only once per drag; ManualControl destroys it and reparents the
        // target on release.
        if (RelativeRotation == null)
        {
            RaycastHit hit;
            Ray ray = m_mainCamera.ScreenPointToRay(Input.mousePosition);
            // The hit result is not checked; if the ray hits nothing, hit keeps its default value
            // and the pivot lands at the world origin.
            Physics.Raycast(ray, out hit, m_mainCamera.farClipPlane);

            RelativeRotation = new GameObject("TemporyRelativeRotation");
            RelativeRotation.GetComponent<Transform>().position = hit.point;

            RelativeRotation.transform.SetParent(goCameraManager.transform);
            RelativeRotation.transform.localEulerAngles = goCameraTarget.transform.localEulerAngles;
            // The pivot copies the target's local rotation before adopting it, so reparenting does
            // not visibly turn the view; rotating the pivot then orbits around the clicked point.
            goCameraTarget.transform.SetParent(RelativeRotation.transform);
            
        }
    }

	// Absolute rotation gameObject
	private void SetAbsoluteRotationGameObjectOnMousepointerOutside()
	{
		if(AbsoluteRotation != null)
		{
            // The absolute pivot is placed at the centre of the current model's bounds, and the
            // target is reparented under it the same way as for the relative pivot.
            AbsoluteRotation.GetComponent<Transform>().position = AbstractControler.AbstractInstance.GetCurrentModelLimits().GetBoundsLimits().center;
            AbsoluteRotation.transform.SetParent(goCameraManager.transform);
			AbsoluteRotation.transform.localEulerAngles = goCameraTarget.transform.localEulerAngles;
            goCameraTarget.transform.SetParent(AbsoluteRotation.transform);
		}
	}

	public void ResetAbsoluteRotationGameObjectOnMousepointerOutside()
	{
		SetAbsoluteRotationGameObjectOnMousepointerOutside();
	}

    void ManualInputs ()
	{
		
		//test num doigt
		int nbFinger = Utils.MouseLeftButtonOrScreenTouchNb();
		
		// no inputs
		if( nbFinger == 0 )
		{
            m_deltaZoom = 0;
            m_ZoomInputPos = 0;


			// These steps act on the frame of release: when the previous frame had one touch, the
			// click checks below run.
			if ( m_LastNumberOfTouches > 0 )
			{
                m_deltaZoom = 0;
                m_ZoomInputPos = 0;
                if( m_LastNumberOfTouches == 1 )
				{

					m_canDrag = false;
					// m_firstClickPos is set only by a motionless click and cleared 1 second
					// later, so a second still click released at the same spot within that second
					// recenters the view and stops all motion.
					if (m_firstClickPos == m_orbitInputPos) // Hack pas propre du tout pour vérif qu'on ne fait pas un drag de fenêtre
                    {
                        RecenterView();
                        m_deltaAzimut = 0f;
                        m_deltaElev = 0f;
                        m_deltaHztl = 0f;
                        m_deltaVrtl = 0f;
                        m_deltaFwd = 0f;
                        m_deltaCtrlHztl = 0f;
                        m_deltaCtrlVrtl = 0f;
                    }
						
					if(m_hasClicked)
					{
						// The coroutine clears m_firstClickPos after the delay; the position is
						// stored after the comparison above, so one click never matches itself.
						StartCoroutine(LaunchResetFirstClickPos(1.0f));
						m_firstClickPos = m_orbitInputPos;
					}
				}
			}
		}
		
		// one finger: Orbit
		else if( nbFinger == 1 )
		{
			if( m_LastNumberOfTouches == 0 )
            {
				m_hasClicked = true;

				m_orbitInputPos = Utils.MouseOrScreenTouchPosition( 0 );
				// Positions are flipped to a top-left origin here; the same flip is repeated for
				// every stored drag position so their differences stay consistent.
				m_orbitInputPos.y = Screen.height - m_orbitInputPos.y;
			// In editor mode, a press inside the tree view leaves m_canDrag false, so that drag
			// does not orbit.
			if(AbstractControler.IsEditorMode && !ViewEditor.Instance.IsInsideTreeView(m_orbitInputPos))
				{
					m_canDrag = true;
				}
			}
            else if (m_LastNumberOfTouches == 1)
            {
				// Returning here skips updating m_LastNumberOfTouches and all the mouse and
				// keyboard handling below for the frame.
				if(AbstractControler.IsEditorMode && m_canDrag == false) return;
                Vector2 pos = Utils.MouseOrScreenTouchPosition( 0 );
                pos.y = Screen.height - pos.y;
                pos = pos - m_orbitInputPos;

                if (pos != Vector2.zero)
                {
                    m_hasClicked = false;
                }

				Orbit( pos );

				// The reference is updated after each step, so Orbit receives per-frame deltas
				// rather than the total drag.
				m_orbitInputPos = Utils.MouseOrScreenTouchPosition( 0 );
				m_orbitInputPos.y = Screen.height - m_orbitInputPos.y;
			}

		}
		
		// two fingers: Pan & Zoom
		else if( nbFinger == 2 )
		{
			m_hasClicked = false;

			Vector2 pos0 = Utils.MouseOrScreenTouchPosition( 0 );
			Vector2 pos1 = Utils.MouseOrScreenTouchPosition( 1 );
			
			// Zoom ou Pan (selon la distance entre les 2 doigts (a revoir))
			float dist = Vector2.Distance( pos0, pos1 );

            // Finger spacing in inches picks the gesture. Example: at 96 DPI, 60 px apart is 0.625
            // in and pans; 120 px is 1.25 in and zooms.
            if (dist / DPI < 0.7575f)
            {
                // pan
                if (m_LastNumberOfTouches != 2)
                {
                    // The first two-finger frame only records the midpoint, so the pan has no jump
                    // on touch-down.
                    m_translateInputPos = (pos0 + pos1) / 2;
                    m_translateInputPos.y = Screen.height - m_translateInputPos.y;
                }
                else
                {
                    Vector2 newInput = (pos0 + pos1) / 2;
                    newInput.y = Screen.height - newInput.y;
                    newInput = newInput - m_translateInputPos;

                    TranslateView(-newInput);

                    m_translateInputPos = (pos0 + pos1) / 2;
                    m_translateInputPos.y = Screen.height - m_translateInputPos.y;
                }
            }
            else
            {
                // zoom
                if (m_LastNumberOfTouches != 2)
                {
                    m_ZoomInputPos = dist;
                }
                else
                {
                    float zoomVar = dist;

                    // The zoom is the change in spacing in inches; fingers spreading 24 px more at
                    // 96 DPI give +0.25.
                    zoomVar = (zoomVar - m_ZoomInputPos) / DPI;

                    if (zoomVar != 0f)
                    {
                        Zoom(zoomVar);
                    }

                    m_ZoomInputPos = dist;
                }
            }
        }
		
		//sauvegarde du nombre de doigts
		m_LastNumberOfTouches = nbFinger;        

        // At DPI 267 none of the mouse-button, wheel, keyboard or number-key controls below are
        // read.
        if (DPI != 267)
        {
            // Multi click
            if (Input.GetMouseButtonDown(1))
            {
                // A right-drag pans by the frame-to-frame cursor delta; the negation makes the
                // scene follow the cursor.
                m_translateInputPos = Input.mousePosition;
                m_translateInputPos.y = Screen.height - m_translateInputPos.y;
            }
            else if (Input.GetMouseButton(1))
            {
                CursorSetter.ChangeCursor(CursorSetter.CursorType.Translation);

                Vector2 pos = Input.mousePosition;
                pos.y = Screen.height - pos.y;
                pos = pos - m_translateInputPos;

                TranslateView(-pos);

                m_translateInputPos = Input.mousePosition;
                m_translateInputPos.y = Screen.height - m_translateInputPos.y;
            }
            else if (Input.GetMouseButtonUp(1))
            {
                m_IsManualRotating = false;
                CursorSetter.ChangeCursor(CursorSetter.CursorType.Standard);
            }


			// Click gauche + ctrl
            if (Input.GetMouseButtonDown(0) && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
            {
				// Control plus left click enters roll mode; m_IsClickCtrlFirst makes ManualControl
				// apply m_deltaCtrlFwd instead of orbit and pan.
				m_IsManualRotating = true;
                CursorSetter.ChangeCursor(CursorSetter.CursorType.Rotation);
					
                m_RotateAxisInputPos = Input.mousePosition;
                m_IsClickCtrlFirst = true;
            }
            else if (Input.GetMouseButton(0) && m_IsClickCtrlFirst)
            {
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                {
                    Vector2 pos = Input.mousePosition;
                    pos = pos - m_RotateAxisInputPos;

                    RotateAxisView(-pos);

                    m_RotateAxisInputPos = Input.mousePosition;

					// The orbit and pan deltas are cleared every frame of a control-drag, so the
					// plain left drag does not also orbit or pan.
					m_deltaAzimut = 0f;
					m_deltaElev = 0f;
					m_deltaHztl = 0f;
					m_deltaVrtl = 0f;
					m_deltaFwd = 0f;
					m_deltaCtrlHztl = 0f;
					m_deltaCtrlVrtl = 0f;
				}
			}

            // Zoom NOT use IF DPI 267 and modif of wheel
            if (Input.GetKey(KeyCode.Mouse2))
            {
                CursorSetter.ChangeCursor(CursorSetter.CursorType.Zoom);
                float z = Input.GetAxis("Mouse Y");
                // A middle-button drag zooms from vertical mouse motion at a third of its rate;
                // otherwise the scroll wheel zooms and shows the zoom cursor for 0.25 s.
                Zoom(z / 3);
            }
            else
            {
                float z = Input.GetAxis("Mouse ScrollWheel");

                if (z != 0)
                {
                    AbstractView.AbstractInstance.ChangeCursorForTimeThenReset(CursorSetter.CursorType.Zoom, 0.25f);
                    Zoom(z);
                }
            }

            if(Input.GetKeyUp(KeyCode.Mouse2))
            {
                CursorSetter.ChangeCursor(CursorSetter.CursorType.Standard);
            }


			//Gestion raccourcis clavier
			if(Input.GetKey(KeyCode.Z) && (Input.GetKey(KeyCode.RightShift)  || Input.GetKey(KeyCode.LeftShift)))
			{
				// Z with Shift moves forward and Z alone moves back, on the horizontal plane as
				// applied in ManualControl.
				TranslateForward(300f);
			}
			else if(Input.GetKey(KeyCode.Z))
			{
				TranslateForward(-300f);
			}
			if(Input.GetKey(KeyCode.LeftArrow) && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
			{
				TranslateSlideWays(-300f);
			}
			else if(Input.GetKey(KeyCode.RightArrow) && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
			{
				TranslateSlideWays(300f);
			}
			if(Input.GetKey(KeyCode.UpArrow) && (Input.GetKey(KeyCode.LeftControl)  || Input.GetKey(KeyCode.RightControl)))
			{
				TranslateUpandDown(300f);
			}
			else if(Input.GetKey(KeyCode.DownArrow) && (Input.GetKey(KeyCode.LeftControl)  || Input.GetKey(KeyCode.RightControl)))
			{
				TranslateUpandDown(-300f);
			}

            // Arrows without Control turn the target around its local axes instead of panning it.
            if  ( Input.GetKey(KeyCode.LeftArrow)   && !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl))
            {
                RotateAxisSlideWays(-10);
            }
            else if(Input.GetKey(KeyCode.RightArrow) && !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl))
            {
                RotateAxisSlideWays(10);
            }
            if  ( Input.GetKey(KeyCode.UpArrow)   && !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl))
            {
               RotateAxisUpandDown(10);
            }
            else if(Input.GetKey(KeyCode.DownArrow) && !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl))
            {
                RotateAxisUpandDown(-10);
            }


			//CameraViews
			if(AbstractControler.IsEditorMode || AbstractControler.IsExternalViewerMode)
			{
				// Number keys choose fixed views only in editor and external-viewer modes;
				// SideView reads which key is held.
				if(Input.GetKeyDown("1") || Input.GetKeyDown("2") || Input.GetKeyDown("3") || Input.GetKeyDown("4") || Input.GetKeyDown("5") ||
				   Input.GetKeyDown("6") || Input.GetKeyDown("7") || Input.GetKeyDown("8") || Input.GetKeyDown("9") || Input.GetKeyDown("0") ) 
				{
                    SideView();
				}
			}
        }
	}

	
	
	/// <summary>
	/// Launcher reset of the first click of the mouse
	/// </summary>
	/// <returns> The first click position </returns>
	/// <param name="time"> Time. </param>
	IEnumerator LaunchResetFirstClickPos(float time)
	{
		yield return new WaitForSeconds(time);
        // Clearing this ends the window in which a second click can trigger the recenter in
        // ManualInputs.
        m_firstClickPos = Vector2.zero;
    }

    void ManualControl()
    {
        if (!m_IsClickCtrlFirst)
        {

			// Relative rotation begin
			if(Input.GetMouseButton(0))
			{
                // Relative orbit starts only once the drag has produced rotation, no pivot exists
                // yet, and the press hit a collider.
                if ((m_deltaAzimut != 0 || m_deltaElev != 0) && m_PreviouscamTgtTransfo == null && m_IsClickOnComponent)
				{
					RelativeRotationOnMousePointer();
					m_PreviouscamTgtTransfo = m_camTgtTransfo;
				}
			}
			else
			{
				if(m_PreviouscamTgtTransfo != null)
				{
					m_IsManualRotating = false;
					CursorSetter.ChangeCursor(CursorSetter.CursorType.Standard);

                    Destroy(RelativeRotation);
					RelativeRotation = null;
					m_PreviouscamTgtTransfo = null;
					// On release the target goes back under the manager, keeping its world pose,
					// before the pivot's destruction takes effect.
					goCameraTarget.transform.SetParent(goCameraManager.transform);
				}
			}
			// Relative rotation end

			if(m_deltaAzimut != 0)
			{
				m_IsManualRotating = true;
				CursorSetter.ChangeCursor(CursorSetter.CursorType.RotationAxis);

				// Exponential decay gives orbit inertia: at dt 0.02 the factor is 0.08, so 1.0
				// becomes 0.92, then 0.846, and so on, until it drops below 0.001 and is zeroed.
				m_deltaAzimut = Mathf.Lerp(m_deltaAzimut, 0f, c_orbitSpeed * Time.deltaTime);
				
				if(Mathf.Abs(m_deltaAzimut) < 0.001f)
				{
					m_deltaAzimut = 0f;
					CursorSetter.ResetCursor();
                    m_IsManualRotating = false;
                }
				// Any manual orbit, elevation or zoom sets the auto-rotation speed to 0; it
				// returns only through SetModelSceneCamera.
				if(m_autoRotationSpeed != 0)
				{
					m_autoRotationSpeed = 0;
				}
			}
			if(m_deltaElev != 0)
			{
				m_deltaElev = Mathf.Lerp ( m_deltaElev, 0f, c_orbitSpeed * Time.deltaTime );
				
				if( Mathf.Abs( m_deltaElev ) < 0.001f ) m_deltaElev = 0f;
				if(m_autoRotationSpeed != 0)
				{
					m_autoRotationSpeed = 0;
				}
			}

			// Zoom
			if(m_deltaZoom != 0)
			{
                // Zoom vectors
                if (!Input.GetKey(KeyCode.Mouse2))
                {
                    // Unless the middle button is held, zooming also pans toward the cursor's
                    // offset from the screen centre, at a tenth of the normal pan scale.
                    Vector2 rel = new Vector2(Input.mousePosition.x - Screen.width / 2, Input.mousePosition.y - Screen.height / 2);
                    m_deltaHztl += rel.x * (m_currentSpdMdl.m_manualTranslate.x * m_camW * 0.1f) / Screen.width;
                    m_deltaVrtl += rel.y * (m_currentSpdMdl.m_manualTranslate.y * m_camH * 0.1f) / Screen.height;
                }
				// Cubing keeps the sign and makes small inputs much finer than large ones.
				// Example: a delta of 0.1 gives 1*0.0011567*speed, so a speed of 100 gives about
				// 0.116, limited to a 25th of the max zoom.
				m_worldZoom = Mathf.Pow(m_deltaZoom * 10, 3) * 0.0011567f * m_currentSpdMdl.GetZoomSpeed();
				m_worldZoom = Mathf.Clamp(m_worldZoom, -m_currentLimitsMdl.GetMaxZoom()/25, m_currentLimitsMdl.GetMaxZoom()/25);

				// The camera's local Z is negative, so the negation turns it into a positive
				// distance for the limit checks; a positive m_worldZoom moves the camera closer.
				float targetPos = m_camTransfo.localPosition.z + m_worldZoom;
				targetPos = -targetPos;

				// Limits are checked only when the zoom limits are not (0,0).
				if ( m_currentLimitsMdl.GetZoomLimits() != Vector2.zero )
				{
					if(targetPos > m_currentLimitsMdl.GetMaxZoom())
					{
						targetPos = m_currentLimitsMdl.GetMaxZoom();
						m_deltaZoom = 0f;
					}
					else if(targetPos < m_currentLimitsMdl.GetMinZoom())
					{
						// Zooming in past the minimum distance pushes the target forward along the
						// view direction by the same step instead, so the camera keeps moving
						// through the scene.
						Vector3 targetDir = (m_camTgtTransfo.position - m_camTransfo.position).normalized;
						Vector3 nvCibleTgt = m_camTgtTransfo.position + targetDir*m_worldZoom;
						m_camTgtTransfo.position = nvCibleTgt;
						targetPos = m_currentLimitsMdl.GetMinZoom();
						m_deltaZoom = 0f;
					}
				}
				
				targetPos = -targetPos;
			
				// An infinite or NaN step places the camera on the target instead of writing an
				// invalid position.
				if(Mathf.Abs(m_worldZoom) == Mathf.Infinity || Mathf.IsNaN(m_worldZoom))
				{
					
					m_camTransfo.localPosition = new Vector3(0 , 0 , 0);		
				}
				else
				{
									
                    m_camTransfo.localPosition = new Vector3(0f, 0f, targetPos);
				}
                
				// The visible size shrinks or grows with distance, so pan scaling is refreshed
				// after each zoom.
				CalcCamSizes();

				if(m_autoRotationSpeed != 0)
				{
					m_autoRotationSpeed = 0;
				}
			}

			// auto rotation
			if(m_autoRotationSpeed != 0)
			{
				
				// Auto-rotation feeds the same azimuth delta, which is then decayed by the
				// smoothing above.
				m_deltaAzimut += m_autoRotationSpeed * Time.deltaTime;
			}


			float rotSpeed = 2;

			// on applique a la target l'orbit manuel
			if (RelativeRotation != null)
			{
				// The deltas are doubled; rotation in Space.Self turns around the pivot's own
				// axes, with elevation as negative X and azimuth as Y.
				RelativeRotation.transform.Rotate(new Vector3(-m_deltaElev, m_deltaAzimut) * rotSpeed, Space.Self);
			}
			else if (Input.GetKey(KeyCode.LeftControl) == false && AbsoluteRotation != null && RelativeRotation == null ) 
			{
				m_camTgtTransfo.transform.Rotate(new Vector3(-m_deltaElev, m_deltaAzimut) * rotSpeed, Space.Self);
			}




			if( m_deltaHztl != 0 || m_deltaVrtl != 0 || m_deltaFwd != 0 )
			{
				bool hasTranslated = false;

				Vector3 hztShift = Vector3.zero;
				Vector3 vrtShift = Vector3.zero;
				Vector3 fwdShift = Vector3.zero;

				// horizontal
				if( m_deltaHztl != 0 )
				{
					// Only the portion removed by this frame's Lerp is applied, so the total shift
					// matches the requested delta. Lerp clamps t to 1, and 100*dt reaches 1 at 100
					// fps or less, so the whole delta then lands in one frame.
					float val = m_deltaHztl;
					m_deltaHztl = Mathf.Lerp( m_deltaHztl, 0f, c_translateSpeed * Time.deltaTime );
					val -= m_deltaHztl;

					hztShift = m_camTgtTransfo.right * val;
					hasTranslated = true;
				}
				// vertical
				if( m_deltaVrtl != 0 )
				{
					float val = m_deltaVrtl;
					m_deltaVrtl = Mathf.Lerp( m_deltaVrtl, 0f, c_translateSpeed * Time.deltaTime );
					val -= m_deltaVrtl;

					// Horizontal pan follows the target's right axis, and vertical pan follows the
					// camera's up axis.
					vrtShift = m_camTransfo.up * val;
					hasTranslated = true;
				}
				// Forward
				if( m_deltaFwd != 0 )
				{

                    float val = m_deltaFwd;
                    m_deltaFwd = Mathf.Lerp( m_deltaFwd, 0f, c_translateSpeed * Time.deltaTime );
                    val -= m_deltaFwd;


					fwdShift = m_camTransfo.forward * val;
					// Forward motion is flattened to the horizontal plane, so it never changes
					// height.
					fwdShift.y = 0;
					hasTranslated = true;
					
				}

				// pan the target
				if( hasTranslated )
				{
					//Testing if it's staying TGT>Camera Relative or absolute relative with the model
					Vector3 newTgt = m_camTgtTransfo.position + hztShift + vrtShift + fwdShift;
					
					if(AbstractControler.IsEditorMode)
					{
						if(m_attachedToObj)
						{
							// In editor mode the attachment offset follows the pan, so
							// LookAtTarget keeps the new position; all pan deltas are then
							// cleared.
							m_targetOffset = newTgt - m_attachedObject.position;
						}
						
						m_camTgtTransfo.position = newTgt;
						
						
						m_deltaHztl = 0; 
						m_deltaVrtl = 0; 
						m_deltaFwd = 0;
						m_deltaCtrlHztl = 0;
						m_deltaCtrlVrtl = 0;
					}
					else 
					{
						m_camTgtTransfo.position = newTgt;
					}
				}

			}
		}
		else
        {
            if (m_deltaCtrlFwd != 0)
            {
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                {
                    // In roll mode the roll is applied around the target's local Z only while
                    // Control is still held, then consumed.
                    m_camTgtTransfo.Rotate(new Vector3(0, 0, 1), m_deltaCtrlFwd);
                    m_deltaCtrlFwd = 0;
                }
            }
        }

        // The yaw and pitch from the arrow keys are applied in both modes, around the target's
        // local Y and X axes.
        if (m_deltaCtrlHztl != 0)
        {
            m_camTgtTransfo.Rotate(new Vector3(0, 1, 0), m_deltaCtrlHztl);
            m_deltaCtrlHztl = 0;
        }
        if (m_deltaCtrlVrtl != 0)
        {
            m_camTgtTransfo.Rotate(new Vector3(1, 0, 0), m_deltaCtrlVrtl);
            m_deltaCtrlVrtl = 0;
        }
    }

	// Calcul de la taille reel (size in meters) de la vision de la camera
	void CalcCamSizes()
	{
		// Three screen corners are projected at the target distance. For a perspective 60° FOV at
		// 10 units, the height is 2*10*tan 30°, about 11.5.
		float currentTargetDist = Vector3.Distance(m_camTransfo.position, m_camTgtTransfo.position);

		Vector3 bottomLeft = m_mainCamera.ScreenToWorldPoint(new Vector3(0f,0f,currentTargetDist));
		Vector3 topLeft = m_mainCamera.ScreenToWorldPoint(new Vector3(0f, m_mainCamera.pixelHeight, currentTargetDist));
		Vector3 bottomRight = m_mainCamera.ScreenToWorldPoint(new Vector3(m_mainCamera.pixelWidth, 0f, currentTargetDist));

		m_camW = Vector3.Distance(bottomLeft, bottomRight);
		m_camH = Vector3.Distance(bottomLeft, topLeft);
	}

	// Calcul des parametres de l'animation polaire au depart de l'anim
	void CalcAnimParams()
	{
		// The approximate arc length between the old and new view directions is divided by the
		// auto-displacement speed, then bounded from 1 to MAX_DISPLACEMENT_TIME seconds.
		float arc = Utils.AproxArcLength(Vector3.Angle( m_viewDir, m_newViewDir ) * Mathf.Deg2Rad, m_viewDir.magnitude, m_newViewDir.magnitude);
		m_maxAnimTime = arc / (m_currentSpdMdl.m_autoDisplacement);
		m_maxAnimTime = Mathf.Max( 1f, m_maxAnimTime );
		m_maxAnimTime = Mathf.Clamp( m_maxAnimTime, 0f, MAX_DISPLACEMENT_TIME );

        m_maxAnimTime = 0f;
    }

	public void SetLockCamTweenerAll(bool isLock)
	{
		m_lockCameraTweener = isLock;
		// Unlocking resumes the tweens that Update paused while the lock was set.
		if(m_lockCameraTweener == false)
		{
			if(m_camPosTweener != null && m_camPosTweener.IsPlaying() == false)
			{
				m_camPosTweener.Play();
			}
			if(m_tgtPosTweener != null && m_tgtPosTweener.IsPlaying() == false)
			{
				m_tgtPosTweener.Play ();
			}
		}
	}

	public void SetUILock( bool b )
	{
		// The old lock values are checked before the new one is stored.
		SetOrbitAndInputPos(b);
		m_onUILock = b;
	}

	public void SetUsingSliderUILock(bool b)
	{
		SetOrbitAndInputPos(b);
		m_usingSliderLock = b;
	}

	public void SetOrbitAndInputPos(bool uiLock)
	{
		// if the player manualy orbit the scene and use the UI at the same time, its mean that the player clicked outside the UI element, so we need to recenter the m_orbitInputPos
		// to avoid a breaking teleportation of the camera
		if(m_onUILock && m_usingSliderLock && !uiLock)
		{
			m_orbitInputPos = Input.mousePosition;
			m_orbitInputPos.y = Screen.height - m_orbitInputPos.y;
			m_translateInputPos = Input.mousePosition;
		}
	}
    
	private void LockInputs()
	{
		m_inputsLocked = true;
	}

	private void UnlockInputs()
	{
        // Requires a current camera model.
        ModelSceneCamera.TransitionType transition = m_currentCamMdl.TransitionTypeValue;
        switch (transition)
        {
            case ModelSceneCamera.TransitionType.direct:
                Vector3 camPos = m_camTransfo.position;
                // The target is turned to face away from the camera through itself, so its forward
                // axis matches the view, and the camera's world position is then restored after
                // the parent turned it.
                m_camTgtTransfo.LookAt(m_camTgtTransfo.position + m_camTgtTransfo.position - m_camTransfo.position);
                m_camTransfo.position = camPos;
                m_camTransfo.localRotation = Quaternion.identity; // hack: L'orientation de la cam est maintenant utilisée lors de l'orbite, mais ne doit penser ne rien faire lors de la translation
                m_deltaElev = m_deltaAzimut = 0f;
                CalcCamSizes(); // utile si le jeu est en plein écran
                // The values written by the angle calculation are then replaced by the target's
                // actual Euler angles.
                Utils.CalcAnglesFromViewDir(m_camTransfo.position - m_camTgtTransfo.position, out m_worldAzimut, out m_worldElevation, out m_worldZoom);
                m_worldAzimut = m_camTgtTransfo.rotation.eulerAngles.y;
                m_worldElevation = m_camTgtTransfo.rotation.eulerAngles.x;
                break;
            case ModelSceneCamera.TransitionType.polaire:
                CalcCamSizes();
                break;
        }
        m_inputsLocked = false;
    }

	#endregion

    public void FreezeCamRender()
    {
        if (!_isCamFreeze)
        {
            // Clearing nothing with an empty culling mask stops the main camera from drawing; the
            // guard flag keeps a repeated call from redoing the freeze.
            _isCamFreeze = true;
            AbstractView.AbstractInstance.FreezeForTexture();
            Camera.main.clearFlags = CameraClearFlags.Nothing;
            Camera.main.cullingMask = 0;
        }
    }

    public void UnFreezeCamRender()
    {
        if (_isCamFreeze)
        {
            _isCamFreeze = false;
            AbstractView.AbstractInstance.UnfreezeForNormal();
            // Restores the clear flags and culling mask cached in Awake.
            Camera.main.clearFlags = _cameraClearFlags;
            Camera.main.cullingMask = _cullingMaskCamera;
        }
    }

    public void UnFreezeCamRenderAfterOneFrame()
    {
        StartCoroutine(UnfreezeAfterFrameCoroutine());
    }

    private IEnumerator UnfreezeAfterFrameCoroutine()
    {
        // The switch is delayed until a physics step and the end of the frame have passed.
        yield return new WaitForFixedUpdate();
        yield return new WaitForEndOfFrame();
        UnFreezeCamRender();
    }

    private IEnumerator FreezeAfterFrameCoroutine()
    {
        yield return new WaitForFixedUpdate();
        yield return new WaitForEndOfFrame();
        FreezeCamRender();
    }

    public void FreezeCamRenderAfterOneFrame()
    {
        StartCoroutine(FreezeAfterFrameCoroutine());
    }

    private void CheckWhenToFreezeCam()
    {
        // Freezing is managed only in Preview and ExternalViewer modes, and never while a sequence
        // is being recorded.
        if (!My3DplayerManager.Instance.RecordCurrentSequence)
        {
            switch (AbstractControler.Mode)
            {
                case UserMode.Preview:
                    if (_isCamFreeze)
                    {
                        // Preview unfreezes on any mouse, camera, animation, UI or key activity,
                        // and freezes only when all of them are idle.
                        if (My3DplayerManager.Instance.RecordCurrentSequence || IsPressMouse() ||  IsCamMove() || !IsAnimFinish() || IsInUI() || IsKeyPress())
                        {
                            UnFreezeCamRenderAfterOneFrame();
                        }
                    }
                    else if (!_isCamFreeze && !IsPressMouse() && !IsCamMove() && IsAnimFinish() && !IsInUI() && !IsKeyPress())
                    {
                        FreezeCamRenderAfterOneFrame();
                    }
                    break;
                case UserMode.ExternalViewer:
                    if (_isCamFreeze)
                    {
                        // The external viewer uses selection highlights and the ruler or
                        // annotation modules in place of animation state.
                        if (IsPressMouse() || IsCamMove() || IsHighlight() || IsInUI() || IsKeyPress() || AreLineModulesUse())
                        {
                            UnFreezeCamRenderAfterOneFrame();
                        }
                    }
                    else if (!_isCamFreeze && !IsPressMouse() && !IsCamMove() && !IsHighlight() && !IsInUI() && !IsKeyPress() && !AreLineModulesUse())
                    {
                        FreezeCamRenderAfterOneFrame();
                    }
                    break;
            }
        }
    }

    private bool IsPressMouse()
    {
        if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2) || Input.mouseScrollDelta.magnitude > 0)
        {
            return true;
        }
        return false;
    }

    private bool IsCamMove()
    {
        // The input lock is set while animated moves run, so it serves as the camera-moving flag.
        return m_inputsLocked;
    }

    private bool IsAnimFinish()
    {
        if (AbstractControler.IsPreviewMode || AbstractControler.IsExternalViewerMode)
        {
            // In preview and external-viewer modes the preview scene's paused state is used; in
            // the others, the editor's.
            return ModelPreview.Instance.IsPausedScene();
        }

        return ModelEditor.Instance.IsPausedScene();
    }

    private bool IsHighlight()
    {
        // A null selection list gives a null count, which compares as false.
        if (AbstractControler.AbstractInstance.GetSelectionList()?.Count > 0)
        {
            return true;
        }
        return false;
    }

    private bool IsInUI()
    {
        // UI counts as active only when both the UI lock and the slider lock are set.
        return m_onUILock && m_usingSliderLock;
    }

    private bool IsKeyPress()
    {
        foreach (KeyCode code in _shortCut)
        {
            if (Input.GetKey(code))
            {
                return true;
            }
        }
        return false;
    }

    private bool AreLineModulesUse()
    {
        return ControlerExternalViewer.Instance.IsRulerModuleActive() || ControlerExternalViewer.Instance.IsAnnotationModuleActive();
    }

    
    public void InitSkyboxMaterial(Material material)
    {
        _skyboxMaterial = material;
        UpdateSkyboxWithRotation(Quaternion.identity);
    }

    private void UpdateSkyboxWithRotation(Quaternion rotation)
    {
        if (_skyboxMaterial != null)
        {
            // The rotation is written both as Euler angles and as the three rows of a 4x4 matrix
            // with zero translation and unit scale.
            _skyboxMaterial.SetVector("_Euler", rotation.eulerAngles);

            Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, rotation, Vector3.one);
            _skyboxMaterial.SetVector("_Rotation1", m.GetRow(0));
            _skyboxMaterial.SetVector("_Rotation2", m.GetRow(1));
            _skyboxMaterial.SetVector("_Rotation3", m.GetRow(2));
        }
    }

    public void UpdateSkyboxWithCurrentRotation()
    {
        // The skybox follows the target rotation only when the background's fixed-skybox flag is
        // true; otherwise it is reset to identity.
        if (m_currentCamMdl != null && m_currentCamMdl.Background.m_fixedSkybox != null && m_currentCamMdl.Background.m_fixedSkybox.Value)
        {
            UpdateSkyboxWithRotation(m_camTgtTransfo.rotation);
        }
        else
        {
            UpdateSkyboxWithRotation(Quaternion.identity);
        }
    }

    private void CameraMouvementComplete()
	{
		// Other systems listen for this message to learn that an animated camera move has ended.
		Messenger.Broadcast("_ON_CAMERA_END_MOUVEMENT_");
    }
}
