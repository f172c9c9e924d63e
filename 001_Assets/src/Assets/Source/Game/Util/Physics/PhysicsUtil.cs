using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public static class PhysicsUtil
{
    private static System.Func<LayerMask, string, LayerMask> layerMaskReducer = (current, layer) => 
        current | 1 << LayerMask.NameToLayer(layer);

    public static bool IsInLayerMask(GameObject go, LayerMask layerMask)
    {
        return go.activeInHierarchy && (1 << go.layer & layerMask) != 0;
    }

    public static LayerMask CreateLayerMaskFromStrLayers(IEnumerable<string> strLayers)
    {
        return strLayers.Aggregate<string, LayerMask>(0, layerMaskReducer);
    }

    public static CollisionLayer[] CreateCollisionLayersFromStrLayers(IEnumerable<string> strLayers) 
    {
        var layers = new List<CollisionLayer>();
        foreach (string strLayer in strLayers) {
            switch (strLayer) {
                case "Default":
                    layers.Add(CollisionLayer.Default);
                    break;
                case "Player":
                    layers.Add(CollisionLayer.Player);
                    break;
                case "Core":
                    layers.Add(CollisionLayer.Core);
                    break;
                case "Ally":
                    layers.Add(CollisionLayer.Ally);
                    break;
                case "Enemy":
                    layers.Add(CollisionLayer.Enemy);
                    break;
                case "Item":
                    layers.Add(CollisionLayer.Item);
                    break;
                default:
                    throw new InvalidCastException(strLayer);
            }
        }
        return layers.ToArray();
    }
}
