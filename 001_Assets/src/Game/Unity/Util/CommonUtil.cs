/*
 * Small scene helpers: creating child objects, random ranges, recursive layer changes, and audio
 * playback that skips quietly when an ID is empty or unknown to AudioController.
 */
using UnityEngine;
using System;

public static class CommonUtil
{
    /// <summary>
    /// With a null parent the new object stays at the scene root with a default transform.
    /// Otherwise its local position, rotation and scale are reset under the parent and it takes the
    /// parent's layer.
    /// </summary>
    public static GameObject AddChild(GameObject parent, string name)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            Transform tf = go.transform;
            tf.parent = parent.transform;
            tf.localPosition = Vector3.zero;
            tf.localRotation = Quaternion.identity;
            tf.localScale = Vector3.one;
            go.layer = parent.layer;
        }

        return go;
    }

    public static float RandomRange(Vector2 range)
    {
        return UnityEngine.Random.Range(range.x, range.y);
    }

    public static Vector3 RandomVector3Range(Vector3 min, Vector3 max)
    {
        return new Vector3(
            (float)UnityEngine.Random.Range(min.x, max.x),
            (float)UnityEngine.Random.Range(min.y, max.y),
            (float)UnityEngine.Random.Range(min.z, max.z));
    }

    public static void SetLayerInChildren(this GameObject go, int layer)
    {
        // The true argument includes inactive descendants, and the list also contains go itself.
        foreach (var tf in go.GetComponentsInChildren<Transform>(true))
        {
            tf.gameObject.layer = layer;
        }
    }

    public static AudioObject PlayAudio(string audioId, float volume = 1f, float delay = 0f)
    {
        if (String.IsNullOrEmpty(audioId))
        {
            return null;
        }

        if (!AudioController.IsValidAudioID(audioId))
        {
            return null;
        }

        return AudioController.Play(audioId, volume, delay, 0f);
    }

    public static void PlayAudioWithDistance(string audioId, float z)
    {
        // Volume falls linearly with z between the settings' limits. With limits 10 and 50, z = 30
        // gives 0.5, z at or below 10 gives 1, and z at or above 50 gives 0.
        float distance = Mathf.Clamp(z, G.GameSettings.MinAudioDistance, G.GameSettings.MaxAudioDistance);
        float vol = 1.0f - ((distance - G.GameSettings.MinAudioDistance) / (G.GameSettings.MaxAudioDistance - G.GameSettings.MinAudioDistance));

        if (!System.String.IsNullOrEmpty(audioId) && AudioController.IsValidAudioID(audioId))
        {
            AudioController.Play(audioId, vol, 0f, 0f);
        }
    }
}
