/*
 * Creates, starts and tracks visual effects through one singleton, with the static members
 * forwarding to instance methods. applyFXImpl maps an effect type to a prefab path, and
 * createEffect loads and attaches that prefab. The effect is then played and appended to pEffects.
 * stopFXImpl walks that list to stop effects by type, pruning entries that have become null.
 */
using System.Collections.Generic;
using UnityEngine;

public class VisualEffectsManager : MonoSingleton<VisualEffectsManager>
{
    /// <summary>
    /// Effects recorded by applyFXImpl, in start order. The list is created on first use.
    /// </summary>
    public List<VisualEffect> pEffects { get; protected set; }

    #region Static
    public static void stopFX(VisualFXType type)
    {
        Instance.stopFXImpl(type);
    }

    public static void applyFX(GameObject obj, VisualFXType type, VisualFXParams fxParam = default, CommonDelegates.VoidDelegate onEnd = null)
    {
        Instance.applyFXImpl(obj, type, fxParam, onEnd);
    }

    public static int activeFXCount { get { return Instance.activeFXCountImpl; } }
    #endregion Static

    #region Impl

    protected int activeFXCountImpl
    {
        get
        {
            // 0 when the list is missing or empty.
            if (!ListUtil.isNullOrEmpty(pEffects))
            {
                return pEffects.Count;
            }
            return 0;
        }
    }

    protected void stopFXImpl(VisualFXType type)
    {
        // Walks backwards so RemoveAt does not shift unvisited entries. Destroyed effects equal
        // null under Unity's equality and are removed, while matching live ones are stopped but
        // kept.
        for (int i = activeFXCountImpl - 1; i >= 0; --i)
        {
            if (pEffects[i] == null)
            {
                pEffects.RemoveAt(i);
            }
            else if (pEffects[i].type == type)
            {
                pEffects[i].stop();
            }
        }
    }

    protected void applyFXImpl(
        GameObject obj,
        VisualFXType type,
        VisualFXParams fxParam = default,
        CommonDelegates.VoidDelegate onEnd = null)
    {
        VisualEffect fx = null;
        // Each implemented type loads its own prefab with the requested layer and target.
        switch (type)
        {
            case VisualFXType.Creation_Scale_A:
                {
                    fx = createEffect(PathGameData.PrefabsVisualFXScaleAPath, fxParam.layer, obj, onEnd);
                }
                break;
            case VisualFXType.Destruction_A:
                {
                    fx = createEffect(PathGameData.PrefabsVisualFXDestrStructAAPath, fxParam.layer, obj, onEnd);
                }
                break;
            case VisualFXType.Dust_A:
                {
                    fx = createEffect(PathGameData.PrefabsVisualFXDustAPath, fxParam.layer, obj, onEnd);
                }
                break;
            case VisualFXType.Blink_A:
                {
                    fx = createEffect(PathGameData.PrefabsVisualFXBlink, fxParam.layer, obj, onEnd);
                }
                break;
            case VisualFXType.MovingText:
                {
                    fx = createEffect(PathGameData.PrefabsVisualFXMovingText, fxParam.layer, obj, onEnd);
                }
                break;
            case VisualFXType.Fusion_A:
                // simulate ending after playing an unimplemented Fusion FX
                if (onEnd != null)
                {
                    onEnd();
                }
                break;
            default:
                break;
        }

        // Only an effect that was actually created is played.
        if (fx != null)
        {
            fx.play(fxParam);
        }

        if (pEffects == null)
        {
            pEffects = new List<VisualEffect>();
        }
        pEffects.Add(fx);
    }

    protected VisualEffect createEffect(
        string prefabPath,
        VisualEffectLayer layer,
        GameObject effectOnObject = null,
        CommonDelegates.VoidDelegate onEnd = null)
    {
        // Returns null when the prefab fails to load, no target transform exists, or the prefab
        // lacks a VisualEffect component.
        GameObject f = AssetManager.Instance.loadPrefab(prefabPath);
        if (f == null)
        {
            return null;
        }

        Transform onObject = effectOnObject == null ? f.transform : effectOnObject.transform;
        if (onObject == null)
        {
            return null;
        }
        f.transform.SetParent(onObject, false); // UI Object

        // Layer
        if (layer == VisualEffectLayer.Back)
        {
            // In UI, later siblings draw on top. The Back layer puts the effect behind the
            // target's other children, and any other layer puts it in front.
            f.transform.SetAsFirstSibling();
        }
        else
        {
            f.transform.SetAsLastSibling();
        }

        VisualEffect vfx = f.GetComponent<VisualEffect>();
        if (vfx == null)
        {
            return null;
        }

        // VisualEffectScaleA scales receiverObject, and onEnd is kept in onEndCallback.
        vfx.receiverObject = effectOnObject;
        vfx.onEndCallback = onEnd;

        return vfx;
    }

    #endregion Impl
}
