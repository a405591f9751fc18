using UnityEngine;

[ExecuteInEditMode]
public class DesignGenerator : MonoBehaviour
{
    [SerializeField]
    private GameObject m_EditorAsset;

    private string m_Path;
    private GameObject m_AssetInstance;
    public GameObject Value { get { return m_AssetInstance; } }

    /// <summary>
    /// Runs in edit mode too, so the asset is instantiated under this object whenever the scene
    /// loads in the editor.
    /// </summary>
    void Awake()
    {
        if (m_EditorAsset != null)
        {
            m_AssetInstance = GameObject.Instantiate(m_EditorAsset, transform, false);
            // The default "(Clone)" suffix is replaced by the source asset's name.
            m_AssetInstance.name = m_EditorAsset.name;
            // The edit-mode copy is rebuilt on every load, so it is kept out of the saved scene.
            if (!Application.isPlaying)
                m_AssetInstance.hideFlags = HideFlags.DontSave;
        }
    }
}
