using UnityEngine;


public class PerpectiveManager : MonoBehaviour {
	public bool RunOnce = false;
	public Material[] Mats;
	public Vector2 offset;
	public float distance;
	public float speed;
	private float radSpeed;
	private float deltaT = 0;


	private int i;
	private int imax;

	private Vector2 qOffset;

	void Start() {
		// Scene load and game end both restart the bend phase at zero and rewrite _Dist on every
		// material.
		GameManager.OnSceneLoaded += OnSceneLoaded;
		GameManager.OnGameFinished += OnSceneLoaded;
	}

	void OnSceneLoaded() {
		deltaT = 0;
		// Degrees to radians: speed 90 gives about 1.571 radians per second before the
		// player-speed factor.
		radSpeed = speed * (2 * Mathf.PI / 360);
		i = 0;
		imax = Mats.Length;
		while(i < imax) {
			Mats[i].SetFloat ("_Dist", distance);
			i++;
		}
		UpdateCurveWorld ();
	}

	void LateUpdate() {
		if (!GameManager.isGamePlaying ()) {
			return;
		} 
	
		UpdateCurveWorld ();

	}
	
	void UpdateCurveWorld() {
		
		i = 0;
		imax = Mats.Length;
		while(i < imax) {
			qOffset.x = offset.x * Mathf.Cos (deltaT);
			// Negating the absolute value keeps y at zero or below, so the bend stays one-sided
			// while x swings between plus and minus offset.x.
			qOffset.y = -Mathf.Abs (offset.y * Mathf.Sin (deltaT));
			Mats [i].SetVector ("_QOffset", qOffset);
			i++;
		}
		if (Runner.PersonController.PlayerController.sharedInstance != null){
			deltaT += radSpeed * Time.deltaTime * ((Runner.PersonController.PlayerController.sharedInstance.getMeasuredSpeed() * .1f));
		}else {
			// Without a player, the phase advances at a fixed 0.03 of radSpeed per second.
			deltaT += radSpeed * Time.deltaTime * 0.30f * 0.1f;
		}
	}

	void ResetMaterials() {
		foreach(var material in Mats) {
			if(material != null) {
				material.SetFloat ("_Dist", distance);
				material.SetVector ("_QOffset", new Vector4 (0f, 0f, 0f, 0f));
			}
		}
	}
}
