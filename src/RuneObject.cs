/*
 * Base for collectable runes. It caches its transform, turns itself to a staggered start angle in
 * Start, and spins its first child and optional effect transforms in FixedUpdate. Subclasses
 * override Awake, Start, FixedUpdate and Reset to change this behaviour.
 */
using UnityEngine;

public class RuneObject : MonoBehaviour
{
    private static int phaseStep = 15;
    /// <summary>
    /// Shared by all runes and advanced by phaseStep in each Start, so runes started one after
    /// another begin at 0, 15, 30 degrees and so on.
    /// </summary>
    private static int startRotationPhase;

    public float occurancePersent = 100f;
    public float occuranceCalculateResult { get; set; }
    public float rotationSpeed = 250;
	public float effectRotationSpeed = 15;

	public Transform lightningEffectTransform = null;
	public Transform rotationAnimationTransform = null;
    public bool isRotating{ get; protected set; }

	private Transform m_cachedTransform = null;

	protected Vector3 vectorRotation = Vector3.zero;

    public void StartRotate()
    {
        isRotating = true;
    }

	private Transform rotationObjectTransform = null;

	public Transform cachedTransform
	{
		get
		{
			if (m_cachedTransform == null)
			{
				m_cachedTransform = transform;
			}
			return m_cachedTransform;
		}
		private set
		{
			m_cachedTransform = value;
		}
	}

    public virtual void Awake()
    {
		// FixedUpdate spins the first child, so a rune needs at least one child.
		rotationObjectTransform = cachedTransform.GetChild (0);
    }

    public virtual void Start()
    {
        isRotating = false;
		vectorRotation.x = rotationObjectTransform.localRotation.x;
        vectorRotation.y = startRotationPhase;
		vectorRotation.z = rotationObjectTransform.localRotation.z;
		cachedTransform.Rotate(vectorRotation);
		// The spin in FixedUpdate turns about y alone.
		vectorRotation.x = vectorRotation.z = 0;
        startRotationPhase += phaseStep;
    }

    public virtual void OnEnable()
    {
        
    }

    public virtual void OnDisable()
    {
        
    }

    protected virtual void FixedUpdate()
    {
		// Returns only when the game is not playing and the rune is not rotating; either condition
		// alone keeps the spin going.
		if (!GameManager.isGamePlaying() && !isRotating) {
			return;
		}
		vectorRotation.y = rotationSpeed * Time.deltaTime;
		rotationObjectTransform.Rotate(vectorRotation);

		if (lightningEffectTransform != null) {
			// Points the effect's forward axis away from the camera, so it lies along the view
			// line at every step.
			lightningEffectTransform.rotation = Quaternion.LookRotation(lightningEffectTransform.position - MainCamera.sharedInstance.cachedTransform.position, Vector3.up);
		}

		if (rotationAnimationTransform != null) {
			// This effect turns at twice effectRotationSpeed degrees per second.
			vectorRotation.y = effectRotationSpeed * Time.deltaTime * 2f;
			rotationAnimationTransform.Rotate(vectorRotation);
		}
    }

    public virtual void Reset() {
        isRotating = false;
    }
}
