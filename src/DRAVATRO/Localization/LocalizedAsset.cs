using UnityEngine;

namespace DRAVATRO.Localization
{
	/// <summary>
	/// Refreshes one texture or text from the current language on Awake and on every language
	/// change.
	/// </summary>
	public class LocalizedAsset : MonoBehaviour 
	{
		public string m_LocalizedID;
		public Object m_LocalizeTarget;

        //Used to initiate the script
        #region Unity methods
		public void Awake()
		{
			LocalizeAsset();
		}
        #endregion

        #region Public methods
        //Called to replace the texture of the target material or mesh renderer
        //with the localized asset of the same name from the resources folder,
        //or to set the localized string on the target text
        public void LocalizeAsset()
		{
			if(m_LocalizeTarget == null)
				return;
			
			// A null ID is not caught here; only the empty string skips the work.
			if(m_LocalizedID == string.Empty)
				return;
			
			if(m_LocalizeTarget is Material)
			{
				Material _mat = (Material)m_LocalizeTarget;
				// The replacement is looked up by the current texture's name, so the localized
				// texture must share that name.
				if(_mat.mainTexture != null)
				{
					Texture _tex = null;
					_tex = (Texture)LocalizationManager.Instance.GetAsset(_mat.mainTexture.name);
					if(_tex != null)
					{
						_mat.mainTexture = _tex;
					}
				}
			}
			else if (m_LocalizeTarget is MeshRenderer)
			{
				MeshRenderer _mr = (MeshRenderer)m_LocalizeTarget;
				// Reading .material gives this renderer its own material instance, so shared
				// materials elsewhere are untouched.
				if(_mr.material.mainTexture != null)
				{
					Texture _tex = null;
					_tex = (Texture)LocalizationManager.Instance.GetAsset(_mr.material.mainTexture.name);
					if(_tex != null)
					{
						_mr.material.mainTexture = _tex;
					}
				}
			}
			else if (m_LocalizeTarget is UnityEngine.UI.Text)
			{
				UnityEngine.UI.Text _text = (UnityEngine.UI.Text) m_LocalizeTarget;
				_text.text = LocalizationManager.Instance.GetString(m_LocalizedID);
			}
		}
        #endregion
    }
}
