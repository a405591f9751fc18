/*
 * Makes a tappable battery pickup for the flashlight search. Once Init has activated it and it has
 * an IsVisible check and a found callback, a tap on a visible, unfound battery plays a sound,
 * marks it found, reports it through OnBatteryFound and starts the OUT animation. OnOut_Ended then
 * spawns the collect effect and deactivates the object. Start wires the FingerInput taps, makes
 * sure an animator controller is present and swaps in the flashlight material. The Sprite and
 * Material setters and ResetTexture rebuild what the child SpriteRenderer shows.
 */
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;
using TutorialSystem;

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(FingerInput))]
public class Battery : MonoBehaviour
{
    [SerializeField] [HideInInspector] protected Texture2D m_Texture;
    [SerializeField] [HideInInspector] protected Material m_Material;
    [SerializeField] protected Animator m_Animator;
    [SerializeField] private ResourcesAsset m_CollectFX;
    public delegate void BatteryFound(Battery battery);

    public delegate bool IsVisibleFunction(GameObject battery);

    private bool m_IsFound;
    private bool m_IsActive;

    /// <summary>
    /// OnTap invokes this and IsVisible without a null check, so both must be assigned before the
    /// first tap; FlashlightSearchManager.FeedBatteries assigns both.
    /// </summary>
    public BatteryFound OnBatteryFound;
    public IsVisibleFunction IsVisible;

    public static readonly string HIDDEN_OBJECT_ITEM_PATH = "HiddenObjects/HiddenObject";

    #region properties

    public bool IsFound
    {
        get { return m_IsFound; }
    }

    public bool IsActive
    {
        get { return m_IsActive; }
    }

    public Sprite Sprite
    {
        // Builds a new sprite that covers the whole texture with a centred pivot, so a 64x32
        // texture gives Rect(0, 0, 64, 32) and pivot (0.5, 0.5). The texture is kept in m_Texture
        // so ResetTexture can rebuild the sprite later.
        set
        {
            SpriteRenderer images = GetComponentInChildren<SpriteRenderer>();
            m_Texture = value.texture;

            var sprite = images.sprite;
            sprite = Sprite.Create(m_Texture,
                new Rect(0, 0, m_Texture.width, m_Texture.height), new Vector2(0.5f, 0.5f));
            sprite.name = m_Texture.name;
            images.sprite = sprite;
        }
    }

    public Material Material
    {
        get { return m_Material; }
        set
        {
            m_Material = value;

            SpriteRenderer sprite = GetComponentInChildren<SpriteRenderer>();
            sprite.material = m_Material;
        }
    }

    public Animator Animator
    {
        get { return m_Animator; }
    }

    #endregion

    // Use this for initialization
    void Start()
    {
        var fingerInput = GetComponent<FingerInput>();
        fingerInput.Down_Evt += OnTap;

        // While the battery tutorial is incomplete, a tap also reports tutorial state 0, in
        // addition to the normal collect handling.
        if (!TutorialManager.Instance.IsTutorialCompleted(TutorialType.FlashLightBattery))
        {
            fingerInput.Down_Evt += OnTapTutorial;
        }

        // Replaces any Inspector-assigned animator with the one on this GameObject; a missing
        // controller falls back to the shared Battery controller.
        m_Animator = GetComponent<Animator>();

        if (m_Animator.runtimeAnimatorController == null)
        {
            m_Animator.runtimeAnimatorController = MiscData.Instance.GetAnimator("Battery");
        }

        SetMaterial(GetObjectMaterialName());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Init()
    {
        m_IsActive = true;
    }

    public void ResetTexture()
    {
        if (m_Texture != null)
        {
            SpriteRenderer images = GetComponentInChildren<SpriteRenderer>();
            PolygonCollider2D polyCollider = GetComponent<PolygonCollider2D>();

            Sprite = Sprite.Create(m_Texture,
                new Rect(0, 0, m_Texture.width, m_Texture.height), new Vector2(0.5f, 0.5f));

            if (m_Material != null)
            {
                images.material = m_Material;
            }

            // A PolygonCollider2D added to the first child takes its outline from that child's
            // sprite when it has a SpriteRenderer. Its points are copied onto this object's
            // collider, and the temporary component is destroyed at once.
            if (polyCollider != null)
            {
                PolygonCollider2D desired = GetComponent<PolygonCollider2D>();
                PolygonCollider2D composite =
                    transform.GetChild(0).gameObject.AddComponent<PolygonCollider2D>();
                desired.points = composite.points;
                DestroyImmediate(composite);
            }
        }
    }

    public void OnOut_Ended()
    {
        var fx = m_CollectFX.Instantiate<GameObject>();
        fx.transform.position = transform.position;

        gameObject.SetActive(false);
    }

    public void SetMaterial(string i_MaterialName)
    {
        var sprite = GetComponentInChildren<SpriteRenderer>();

        // Reading materials yields instanced copies whose names end in " (Instance)", so that
        // suffix is stripped before comparing. Only a renderer still on the default sprite
        // material gets the named material, and any custom material is left in place.
        if (sprite.materials[0].name.Replace(" (Instance)", string.Empty) == "Sprites-Default")
        {
            var materials = sprite.materials;
            materials[0] = MiscData.Instance.GetMaterial(i_MaterialName);
            sprite.materials = materials;
        }
    }

    public string GetObjectMaterialName()
    {
        return "_spriteColorAdjust_ItemsFlashlight";
    }

    protected void OnTap(UnityEngine.EventSystems.PointerEventData i_EventData)
    {
		// m_IsFound is set before the callback and the animation, so later taps fail this check
		// and each battery is reported once.
		if ( IsVisible(gameObject) && m_IsActive && !m_IsFound)
		{
            AudioManager.Instance.Play(AudioID_Global.mg_flashlight_battery_found);
            m_IsFound = true;
		    OnBatteryFound(this);
		    Collect();
		}
    }

    protected void OnTapTutorial(UnityEngine.EventSystems.PointerEventData i_EventData)
    {
        TutorialManager.Instance.TryCompleteState(TutorialType.FlashLightBattery, 0);
    }

    private void Collect()
    {
        // Starts the exit animation; the collect effect and deactivation happen in OnOut_Ended.
        m_Animator.SetTrigger("OUT");
    }
}
