/*
 * Plain mutable holder grouping an untyped id and payload, a prefab, and a success flag.
 */
using UnityEngine;

public class CutSceneArgument
{
    public object Id;
    public GameObject Prefab;
    public bool IsSucceeded;
    public object Data;

    public CutSceneArgument()
    {
    }
}
