/*
 * Turns a sprite into a tappable hidden object and plays its found or wrong-tap feedback. Start
 * hooks OnTap to the FingerInput down event and picks a material, and Init must then run to mark
 * the object active and build its tray item. A visible tap on an active object still in the tray
 * marks it found, asks OnHiddenObjectFound which cue to play and starts the found animation; other
 * visible taps play the wrong feedback and raise OnHiddenObjectBadTap. SpawnObjectFoundVFX spawns
 * effects, removes the tray item and disables the object, and m_IsMoving stays true until that
 * removal ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Collider2D))]
[ExecuteInEditMode]
[RequireComponent(typeof(FingerInput))]
public class HiddenObject : MonoBehaviour
{
    public static readonly string HIDDEN_OBJECT_TRAY_ITEM_PATH = "HiddenObjects/HiddenObjectTrayItem";

    public delegate void HiddenObjectBadTap(HiddenObject hiddenObject);
    /// <summary>
    /// The returned bool picks the cue in OnTap: true plays the scene-complete sound, false the
    /// reveal sound.
    /// </summary>
    public delegate bool HiddenObjectFound(HiddenObject hiddenObject);
    public delegate bool IsVisibleFunction(GameObject hiddenObject);

    private const float DELAY_BEFORE_NEXT_FX = 5f;

    protected bool m_IsFound;
    protected bool m_IsActive;
    /// <summary>
    /// Set when the found animation starts; cleared only when the tray item raises
    /// OnTrayItemDoneRemoving.
    /// </summary>
    protected bool m_IsMoving;
    protected bool m_IsClue;
    protected HiddenObjectTrayItem m_HiddenObjectTrayItem;
	[HideInInspector][SerializeField]
    protected Texture2D m_Texture;
	[HideInInspector][SerializeField]
	protected Material m_Material;
    [SerializeField][HideInInspector]
    protected Animator m_Animator;

    private bool m_HintMode;
    private bool m_HasSelbevelSnackBox;
    private string m_ObjectFoundFXName = string.Empty;
    private GameObject m_HiddenSelbevelSnackPrefab;

#pragma warning disable 649
    /// <summary>
    /// Default 100 per difficulty; the loader always shows objects whose rate is exactly 100 and
    /// draws the rest by weight.
    /// </summary>
    [SerializeField][HideInInspector] private float m_EasyAppearanceRate = 100f;
	[SerializeField][HideInInspector] private float m_MediumAppearanceRate = 100f;
	[SerializeField][HideInInspector] private float m_HardAppearanceRate = 100f;
	[SerializeField][HideInInspector] private float m_EasyValidityRate = 100f;
	[SerializeField][HideInInspector] private float m_MediumValidityRate = 100f;
	[SerializeField][HideInInspector] private float m_HardValidityRate = 100f;
#pragma warning restore 649

	public Action OnAnimDone;
    public Action<SelbevelSnackHiddenObject> OnSelbevelSnackSpawned;

	public HiddenObjectFound OnHiddenObjectFound;
	public HiddenObjectBadTap OnHiddenObjectBadTap;
	/// <summary>
	/// OnTap invokes this, OnHiddenObjectFound and OnHiddenObjectBadTap without null checks, so all
	/// three must be assigned before the object can be tapped.
	/// </summary>
	public IsVisibleFunction IsVisible;

	#region Properties
	public bool IsClue { get { return m_IsClue; } }
    public bool IsFound { get { return m_IsFound; } }
	public bool IsActive { get { return m_IsActive; } }
    public bool IsMoving { get { return m_IsMoving; } }
    public HiddenObjectTrayItem TrayItem { get { return m_HiddenObjectTrayItem; } }
    public bool HintMode { get { return m_HintMode; } }
    public bool HasSelbevelSnackBox { get { return m_HasSelbevelSnackBox; } }
	
	public virtual Dictionary<MysteryUtility.eMinigameDifficulty, float> AppearanceRates
	{
		// Builds a new dictionary on each read, so editing the returned one changes nothing;
		// assign a whole dictionary through the setter instead.
		get
		{
			Dictionary<MysteryUtility.eMinigameDifficulty, float> rates = new Dictionary<MysteryUtility.eMinigameDifficulty, float>();
			rates.Add(MysteryUtility.eMinigameDifficulty.EASY, m_EasyAppearanceRate);
			rates.Add(MysteryUtility.eMinigameDifficulty.MEDIUM, m_MediumAppearanceRate);
			rates.Add(MysteryUtility.eMinigameDifficulty.HARD, m_HardAppearanceRate);
			return rates;
		}
		// Reads the EASY, MEDIUM and HARD keys in that order; a missing key throws
		// KeyNotFoundException after the earlier fields are already overwritten.
		set
		{
			m_EasyAppearanceRate = value[MysteryUtility.eMinigameDifficulty.EASY];
			m_MediumAppearanceRate = value[MysteryUtility.eMinigameDifficulty.MEDIUM];
			m_HardAppearanceRate = value[MysteryUtility.eMinigameDifficulty.HARD];
		}
	}

	public virtual Dictionary<MysteryUtility.eMinigameDifficulty, float> ValidityRates
	{
		get
		{
			Dictionary<MysteryUtility.eMinigameDifficulty, float> rates = new Dictionary<MysteryUtility.eMinigameDifficulty, float>();
			rates.Add(MysteryUtility.eMinigameDifficulty.EASY, m_EasyValidityRate);
			rates.Add(MysteryUtility.eMinigameDifficulty.MEDIUM, m_MediumValidityRate);
			rates.Add(MysteryUtility.eMinigameDifficulty.HARD, m_HardValidityRate);
			return rates;
		}
		set
		{
			m_EasyValidityRate = value[MysteryUtility.eMinigameDifficulty.EASY];
			m_MediumValidityRate = value[MysteryUtility.eMinigameDifficulty.MEDIUM];
			m_HardValidityRate = value[MysteryUtility.eMinigameDifficulty.HARD];
		}
	}

	public Sprite Sprite
    {
        // Only the given sprite's texture is kept: the renderer gets a new sprite over the whole
        // texture with a centred pivot, named after the texture.
        set
        {
            SpriteRenderer sr = GetComponentInChildren<SpriteRenderer>();

            m_Texture = value.texture;

            Sprite newSprite = sr.sprite;
            newSprite = Sprite.Create(m_Texture, new Rect(0, 0, m_Texture.width, m_Texture.height), new Vector2(0.5f, 0.5f));
            newSprite.name = m_Texture.name;

            sr.sprite = newSprite;
        }
    }

    public Material Material
	{
		get { return m_Material; }
		set
		{
			m_Material = value;
            SpriteRenderer sr = GetComponentInChildren<SpriteRenderer>();
            sr.material = m_Material;
		}
	}
    public Animator Animator { get { return m_Animator; } }
    #endregion
    
    /// <summary>
    /// ExecuteInEditMode makes this run in the editor too, so the animator controller and material
    /// are set only in play mode.
    /// </summary>
    protected virtual void Start()
    {
        FingerInput fingerInput = this.GetComponent<FingerInput>();
        fingerInput.Down_Evt += OnTap;

        m_Animator = this.GetComponent<Animator>();

        if(Application.isPlaying)
        {
            if(m_Animator.runtimeAnimatorController == null)
            {
                m_Animator.runtimeAnimatorController = MiscData.Instance.GetAnimator("HiddenObjectAnimator");
            }
            if (SceneManager.GetActiveScene().name == "FlashlightSearch")
            {
                SetMaterial(GetObjectMaterialName() + "Flashlight");
            }
            else
            {
                SetMaterial(GetObjectMaterialName());
            }
        }
        ResetTexture();
    }

    protected virtual void Update(){}

    protected virtual void OnDestroy()
    {
        this.StopCoroutine(LoopHint(null));
    }

    public virtual void Setup(ref List<HiddenObject> i_Objects){}

	/// <summary>
	/// Until this runs m_IsActive is false, so taps take the wrong-object path; the new tray item
	/// shows this object's name and current sprite.
	/// </summary>
	public void Init()
	{
        m_IsActive = true;
        ResetTexture();
		GameObject go = Instantiate(Resources.Load(HIDDEN_OBJECT_TRAY_ITEM_PATH)) as GameObject;
		m_HiddenObjectTrayItem = go.GetComponent<HiddenObjectTrayItem>();
		m_HiddenObjectTrayItem.gameObject.name = gameObject.name + "TrayItem";
        Sprite sprite = GetComponentInChildren<SpriteRenderer>().sprite;
		m_HiddenObjectTrayItem.Init(name, sprite);
	}

	public void SetMaterial(string i_MaterialName)
	{
        // Don't assign materials while in editor
        bool changeMaterial = false;
        if (!Application.isPlaying)
            changeMaterial = true;

        if(!changeMaterial)
        {
            SpriteRenderer sr = GetComponentInChildren<SpriteRenderer>();
            // Swaps only a first material that is still the default sprite one; the " (Instance)"
            // suffix Unity gives instantiated materials is stripped before comparing.
            if (sr.materials[0].name.Replace(" (Instance)", string.Empty) == "Sprites-Default")
            {
                // Renderer.materials returns a copy of the array, so the edited array must be
                // assigned back.
                Material [] srMats = sr.materials;
                srMats[0] = MiscData.Instance.GetMaterial(i_MaterialName);
                sr.materials = srMats;
            }
        }
	}

	public void FeedFXName(string i_FXName)
	{
		m_ObjectFoundFXName = i_FXName;
	}

    public void FeedHiddenSelbevelSnackPrefab(GameObject i_HiddenSelbevelSnackPrefab)
    {
        m_HiddenSelbevelSnackPrefab = i_HiddenSelbevelSnackPrefab;
    }

	/// <summary>
	/// A null prefab leaves hint mode off; each call with a prefab starts another loop of its own.
	/// </summary>
	public void StartHintMode(ResourcesAsset i_HintFXPrefab)
	{
		if (i_HintFXPrefab != null)
		{
			m_HintMode = true;
			StartCoroutine(LoopHint(i_HintFXPrefab));
		}
	}

	public void GiveSelbevelSnackBox()
	{
		m_HasSelbevelSnackBox = true;
	}

	public void ResetTexture()
	{
        // Does nothing until a texture is stored and skips one named icoHelp; otherwise it
        // rebuilds the sprite through the Sprite setter.
        if(m_Texture != null && m_Texture.name != "icoHelp") // Haaaahacky
        {
	        Sprite = Sprite.Create(m_Texture, new Rect(0, 0, m_Texture.width, m_Texture.height), new Vector2(0.5f, 0.5f));
        }
	}

	public void ResetCollider()
	{
		PolygonCollider2D pc2 = GetComponent<PolygonCollider2D>();
		if (pc2 != null)
		{
            PolygonCollider2D destinationPC2 = GetComponent<PolygonCollider2D>();
            // A collider newly added to the first child gets the outline Unity generates for it;
            // its points are copied to this object's collider and the temporary component is
            // destroyed at once.
            PolygonCollider2D sourcePC2 = transform.GetChild(0).gameObject.AddComponent <PolygonCollider2D>();

            destinationPC2.points = sourcePC2.points;

            DestroyImmediate(sourcePC2);
		}
	}

    public virtual string GetObjectMaterialName()
    {
        if (gameObject.name.Contains("footprints"))
        {
            return "_spriteColorAdjust_Furnitures";
        }

        return "_spriteColorAdjust_Items";
    }

    protected virtual void OnTap(PointerEventData i_EventData)
	{
		// Taps the IsVisible delegate rejects are dropped without any feedback.
		if (IsVisible(gameObject))
		{
			// The && short-circuits, so an object never passed through Init counts as a wrong tap
			// without its tray item being read, as does one whose tray item is no longer in the
			// tray.
			if (m_IsActive && m_HiddenObjectTrayItem.m_IsInTray)
			{	
				if (!m_IsFound)
				{
					m_IsFound = true;

					if (OnHiddenObjectFound(this))
					{
						if (!AudioManager.Instance.IsPlaying(AudioID_Global.mg_global_scoobysnackbox_found))
						{
							AudioManager.Instance.Play(AudioID_Global.mg_hiddenobject_scene_complete);
						}
					} else if(!AudioManager.Instance.IsPlaying(AudioID_Global.mg_global_scoobysnackbox_found))
                    {
                        AudioManager.Instance.Play(AudioID_Global.mg_hiddenobject_object_reveal);
                    }

                    PlayObjectFoundAnim();
				}
			}
			else
			{
				AudioManager.Instance.Play(AudioID_Global.mg_hiddenobject_object_wrong);
				PlayWrongObjectAnim();
				OnHiddenObjectBadTap(this);
			}
		}
	}

    protected virtual void PlayObjectFoundAnim()
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, 0.0f);

        m_IsMoving = true;
        m_Animator.SetTrigger("Right");
    }

    protected void PlayWrongObjectAnim()
    {
        m_Animator.SetTrigger("Wrong");
    }

    protected virtual void SpawnObjectFoundVFX()
	{
		// Takes the effect named through FeedFXName from the pool; a prefab given through
		// FeedHiddenSelbevelSnackPrefab is instantiated and passed to OnSelbevelSnackSpawned.
		PoolManager.Instance.GetObjectForType(m_ObjectFoundFXName, transform.position, Quaternion.identity, false);

        if (m_HiddenSelbevelSnackPrefab != null)
        {
            SelbevelSnackHiddenObject selbevelSnackObject = Instantiate(m_HiddenSelbevelSnackPrefab, transform.position, Quaternion.identity).GetComponent<SelbevelSnackHiddenObject>();

			OnSelbevelSnackSpawned?.Invoke(selbevelSnackObject);
		}
        OnTrayEnter();
    }

    protected virtual void OnAnimationDone()
    {
        OnAnimDone?.Invoke();
    }

   void OnTrayEnter()
    {
        m_HiddenObjectTrayItem.Remove();
        m_HiddenObjectTrayItem.OnTrayItemDoneRemoving += OnRemoveEnded;
        // Deactivating stops this object's coroutines, ending any hint loop; OnRemoveEnded still
        // runs when the tray item finishes removing.
        gameObject.SetActive (false);
    }

	void OnRemoveEnded(HiddenObjectTrayItem i_Item)
	{
		m_IsMoving = false;

	}

    private IEnumerator LoopHint(ResourcesAsset i_HintFXPrefab)
	{
		// Never ends by itself; each effect spawns at the object's x and y with z forced to 0.
		while (true)
		{
			PoolManager.Instance.GetObjectForType(i_HintFXPrefab.GetName(), new Vector3(transform.position.x, transform.position.y, 0.0f), Quaternion.identity, false);
			yield return new WaitForSeconds(DELAY_BEFORE_NEXT_FX);
		}
	}
}
