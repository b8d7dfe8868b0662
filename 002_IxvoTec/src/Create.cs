/*
 * Static factory helpers that clone prefabs or loaded resources, keep the source name, and
 * optionally parent and place the copy. The overloads chain: the position variants call the
 * parent-only variant, and the rotation variants call the position variant, so a null reference
 * returns default through every layer. After parenting, the UI and RectTransform paths copy the
 * reference's layout fields onto the clone so it matches the prefab under its new parent.
 */
using UnityEngine;

public static class Create
{
    public static T Object<T>(T reference, Transform parent = null) where T : MonoBehaviour
    {
        if (reference == null) return default(T);
            
        var newObj = GameObject.Instantiate(reference.gameObject);
        // Instantiate appends "(Clone)" to the name, so the reference name is restored.
        newObj.name = reference.name;

        // SetParent without a second argument keeps the world pose, so the clone keeps the
        // prefab's world placement rather than its local one.
        if (parent != null)
            newObj.transform.SetParent(parent);

        return newObj.GetComponent<T>();
    }

    public static T Object<T>(T reference, Vector3 position, Transform parent = null) where T : MonoBehaviour
    {
        var newObj = Object<T>(reference, parent);

        if (newObj == null) return default(T);

        // Set after parenting, so the position is in world space whatever the parent's transform
        // is.
        newObj.transform.position = position;

        return newObj;
    }

    public static T Object<T>(T reference, Vector3 position, Quaternion rotation, Transform parent = null) where T : MonoBehaviour
    {
        var newObj = Object<T>(reference, position, parent);

        if (newObj == null) return default(T);

        newObj.transform.rotation = rotation;

        return newObj;
    }
    public static GameObject Object(GameObject reference, Transform parent = null)
    {
        if (reference == null) return null;
            
        var newObj = GameObject.Instantiate(reference);
        newObj.name = reference.name;

        if (parent != null)
            newObj.transform.SetParent(parent);

        return newObj;
    }

    public static GameObject Object(GameObject reference, Vector3 position, Transform parent = null)
    {
        var newObj = Object(reference, parent);

        if (newObj == null) return null;

        newObj.transform.position = position;

        return newObj;
    }

    public static GameObject Object(GameObject reference, Vector3 position, Quaternion rotation, Transform parent = null)
    {
        var newObj = Object(reference, position, parent);

        if (newObj == null) return null;

        newObj.transform.rotation = rotation;

        return newObj;
    }

    public static T UI<T>(GameObject reference, RectTransform parent) where T : MonoBehaviour
    {
        var newObj = GameObject.Instantiate(reference, reference.transform.position, reference.transform.rotation);

        // A null parent makes this return default(T) and leaves the clone without a parent.
        if (newObj == null || parent == null) return default(T);

        newObj.name = reference.name;
        // Passing false keeps local values, so the clone's local layout is measured relative to
        // the canvas.
        newObj.transform.SetParent(parent, false);

        var newRect = newObj.transform as RectTransform;
        var refRect = reference.transform as RectTransform;

        // These copies make anchors, pivot, scale, offsets, size and rotation match the reference.
        newRect.anchorMax = refRect.anchorMax;
        newRect.anchorMin = refRect.anchorMin;

        newRect.anchoredPosition = refRect.anchoredPosition;

        newRect.pivot = refRect.pivot;

        newRect.localScale = refRect.localScale;

        newRect.offsetMin = refRect.offsetMin;
        newRect.offsetMax = refRect.offsetMax;
        newRect.sizeDelta = refRect.sizeDelta;

        newRect.localRotation = refRect.localRotation;

        return newObj.GetComponent<T>();
    }

    public static T UI<T>(GameObject reference) where T : MonoBehaviour
    {
        // The first Canvas found in the loaded scenes becomes the parent.
        var canvas = MonoBehaviour.FindObjectOfType<Canvas>();
        if (canvas == null)
        {
            Debug.LogWarning($"Cannot find Canvas on CurrentScene");
            return default(T);
        }

        return UI<T>(reference, canvas.transform as RectTransform);
    }

    public static T LoadAndCreate<T>(string path) where T : MonoBehaviour
    {
        var reference = Resources.Load<T>(path);

        if (reference == null) return default(T);
            
        return Create.Object<T>(reference);
    }
    
    public static T LoadAndCreate<T>(string path, Transform root) where T : MonoBehaviour
    {
        var newObj = LoadAndCreate<T>(path);

        if (newObj == null) return default(T);

        // Like Object, this keeps the world placement when reparenting.
        newObj.transform.SetParent(root);

        return newObj;
    }
    public static T LoadAndCreate<T>(string path, RectTransform root) where T : MonoBehaviour
    {
        var reference = Resources.Load<T>(path);

        if (reference == null) return default(T);

        // Object reparents while keeping the world position, which can change the clone's local
        // anchors and offsets. The assignments below restore the prefab's local layout.
        var newObj = Create.Object<T>(reference, root);
        if (newObj == null) return default(T);

        var refRect = (reference.transform as RectTransform);
        var newRect = (newObj.transform as RectTransform);

        if (newRect == null) return default(T);

        newRect.anchorMax = refRect.anchorMax;
        newRect.anchorMin = refRect.anchorMin;
        newRect.anchoredPosition = refRect.anchoredPosition;
        newRect.pivot = refRect.pivot;
        newRect.localScale = refRect.localScale;
        newRect.offsetMin = refRect.offsetMin;
        newRect.offsetMax = refRect.offsetMax;
        newRect.sizeDelta = refRect.sizeDelta;
        newRect.localRotation = refRect.localRotation;
        newRect.transform.localPosition = refRect.transform.localPosition;
        return newObj;
    }
}
