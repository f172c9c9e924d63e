using UnityEngine;

// A prefab placed inside another one: its instance is made on first use as this object's first child. The prefab is
// the Resources path PrefabPath, or else the one named after this object (its name after the last '_', without
// "Prefab"/"PrefabInstance"; e.g. "NoticeForm_ProductSlotPrefab" -> "ProductSlot", "CharacterStandee" ->
// "CharacterStandee" or its "CharacterStandeeTemplate").
public class PrefabInstance : MonoBehaviour
{
    public string PrefabPath;

    private GameObject _instance;

    public GameObject GetInstance()
    {
        BakeInstance();
        return _instance;
    }

    public void BakeInstance()
    {
        if (_instance != null)
        {
            return;
        }
        if (transform.childCount > 0)
        {
            _instance = transform.GetChild(0).gameObject;
            return;
        }
        _instance = NGUITools.AddChild(gameObject, LoadPrefab());
    }

    private GameObject LoadPrefab()
    {
        if (!string.IsNullOrEmpty(PrefabPath))
        {
            return Resources.Load<GameObject>(PrefabPath);
        }
        var name = gameObject.name.Replace("(Clone)", string.Empty);
        name = name.Substring(name.LastIndexOf('_') + 1).Replace("PrefabInstance", string.Empty).Replace("Prefab", string.Empty);
        var prefab = Resources.Load<GameObject>(name);
        if (prefab == null || prefab.GetComponent<MonoBehaviour>() == null)
        {
            var template = Resources.Load<GameObject>(name + "Template");
            if (template != null && template.GetComponent<MonoBehaviour>() != null)
            {
                return template;
            }
        }
        return prefab;
    }
}
