using UnityEngine;
using System;
using DRAVATRO;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif

/// <summary>
/// Allow to bind an object to an editor script that will allow the user to reference the appropriate asset for the current slot
/// </summary>
public class ObjectLoader : MonoBehaviour 
{
    [Header("Drag the default object to be created here :")]
    [SerializeField]
    protected GameObject m_ObjectPrefab = null;
    [SerializeField]
    [HideInInspector]
    protected string m_ObjectFolderPath = string.Empty;
    [SerializeField]
    [HideInInspector]
    public List<string> m_ObjectNames = new List<string>();

    public string ObjectFolderPath
    {
        get { return m_ObjectFolderPath; }
        set 
        { 
            m_ObjectFolderPath = value;
            GetObjectNames();
        }
    }

    public List<string> ObjectNames
    {
        get { return m_ObjectNames; }
    }

    /// <summary>
    /// Accesor to load texture from the giving path
    /// </summary>
    public Texture2D LoadTextureAtPath(string path)
    {
        return LoadTexture(path);
    }

    /// <summary>
    /// Triggers the creation of a new object. 
    /// By default, the OnCreateNewItem call returns a new instance of the pre-designated m_ObjectPrefab.
    /// </summary>
    protected virtual GameObject OnCreateNewItem()
    {
		if (Application.isPlaying || m_ObjectPrefab == null) 
		{
			return null;
		}
		GameObject newObj = Instantiate (m_ObjectPrefab);
		newObj.name = "RenameMe!";
		return newObj;
    }

    /// <summary>
    /// Load objects of type T named in i_ObjectNames
    /// </summary>
    protected List<T> CreateObjects<T>(List<string> i_ObjectNames) where T : MonoBehaviour
    {
        List<T> loadedObjects = LoadObjects<T>(i_ObjectNames);        
        return InstantiateObjects<T>(loadedObjects);
    }

    protected List<T> LoadObjects<T>(List<string> i_ObjectNames, string extension = ".prefab") 
    {
        List<T> loadedObjects = new List<T>();
        GameObject loadedObject = null;

        foreach (string objectName in i_ObjectNames)
        {
            loadedObject = LoadFromBundle<GameObject>(objectName, extension);

            if (loadedObject != null)
            {
                loadedObjects.Add(loadedObject.GetComponent<T>());
            }
        }

        return loadedObjects;
    }

    protected T LoadFromBundle<T>(string objectName, string extension = ".prefab") where T : UnityEngine.Object
    {
        string bundle = MysteryManager.Instance.CurrentMystery.Data.m_Bundle;

        T objectLoaded = null;

        AssetBundle mysteryBundle = AssetbundleManager.Instance.GetAssetBundle(bundle);
        if (mysteryBundle != null)
        {
            objectLoaded = mysteryBundle.LoadAsset<T>(objectName + extension);
        }

        if (objectLoaded == null)
        {
            mysteryBundle = AssetbundleManager.Instance.GetAssetBundle(bundle + "_includeindemo");
            if (mysteryBundle != null)
            {
                objectLoaded = mysteryBundle.LoadAsset<T>(objectName + extension);
            }
        }

        if (objectLoaded == null)
        {
            mysteryBundle = AssetbundleManager.Instance.GetAssetBundle("interactiveobjects");
            if (mysteryBundle != null)
            {
                objectLoaded = mysteryBundle.LoadAsset<T>(objectName + extension);
            }
        }

        if (objectLoaded == null)
        {
            mysteryBundle = AssetbundleManager.Instance.GetAssetBundle("generic"); // Generic Objects
            if (mysteryBundle != null)
            {
                objectLoaded = mysteryBundle.LoadAsset<T>(objectName + extension);
            }
        }

        if (objectLoaded == null)
        {
            mysteryBundle = AssetbundleManager.Instance.GetAssetBundle("generic_includeindemo"); // Generic Objects
            if (mysteryBundle != null)
            {
                objectLoaded = mysteryBundle.LoadAsset<T>(objectName + extension);
            }
        }

        return objectLoaded;        
    }

    protected List<T> InstantiateObjects<T>(List<T> i_LoadedObjects) where T : MonoBehaviour
    {
        List<T> newObjects = new List<T>();
        T newObject;

        foreach (T loadedObject in i_LoadedObjects)
        {
            newObject = GameObject.Instantiate(loadedObject).GetComponent<T>();
            newObject.name = newObject.name.Replace("(Clone)", string.Empty);
            newObjects.Add(newObject);
        }

        return newObjects;
    }

    protected void RestoreBundle(string objectName, string extension)
    {
    }

    protected virtual void GetObjectNames()
    {
    }

    protected virtual void FetchAttributes()
    {
    }

    /// <summary>
    /// loads a texture from the asset bundles
    /// </summary>
    protected Texture2D LoadTexture(string path)
    {
        return LoadFromBundle<Texture2D>(path, ".png");
    }
}
