/*
 * Holds an ordered list of target objects and registers itself under targetName so controllers can
 * resolve it. Each target gets an icon cloned from lockIcon, and LateUpdate pins each visible icon
 * over its target's screen position. A hit switches the icon to the unlock sprite, or hides it,
 * and plays the shared unlock effect on that target. AllTargetsDestroyed plays the finish
 * animation and sends each configured message to its listener.
 */
using UnityEngine;
using System.Collections.Generic;
using dependency;

public class TrafficTarget : MonoBehaviour
{
  [System.Serializable]
  public class Message
  {
    public GameObject listener;
    public string message;
  }

  public string targetName;
  public List<GameObject> targets = new List<GameObject>();
  public UISprite lockIcon;
  public UISprite unlockIcon;
  public FxSet unlockFx;
  public Animation allTargetsDestroyedAnim;

  [HideInInspector]
  public List<GameObject> hitedTargets = new List<GameObject>();
  public List<Message> onAllTargetsDestroyed = new List<Message>();

  Dictionary<GameObject, UISprite> icons = new Dictionary<GameObject, UISprite>();
  bool _iconsVisible = false;
  int uiLayer;

  /// <summary>
  /// True once hitedTargets is at least as long as targets; an empty targets list counts as
  /// destroyed from the start.
  /// </summary>
  public bool allTargetsDestroyed { get { return hitedTargets.Count >= targets.Count; } }
  public bool iconsVisible {
    get
    {
      return _iconsVisible;
    }
    set
    {
      _iconsVisible = value;

      // Applies the new visibility to every existing icon.
      foreach (UISprite i in icons.Values)
      {
        i.enabled = _iconsVisible;
      }
    }
  }

  void Awake()
  {
    uiLayer = LayerMask.NameToLayer("NGUI");
    this.RegisterDependency(targetName);

    if (unlockFx)
    {
      // Replaces the prefab reference with a single instance, which is reparented and replayed for
      // each hit.
      unlockFx = (Instantiate(unlockFx.gameObject) as GameObject).GetComponent<FxSet>();
    }

    foreach (GameObject i in targets)
    {
      UpdateTargetState(i, false);
    }
  }

  void UpdateTargetState(GameObject target, bool unlocked)
  {
    if (!icons.ContainsKey(target))
    {
      // Each target gets one icon, cloned from lockIcon on its first state update.
      icons.Add(target, Instantiate(lockIcon) as UISprite);
    }

    Transform fx;
    if (unlocked && unlockFx)
    {
      fx = unlockFx.transform;
      fx.parent = target.transform;
      fx.localPosition = Vector3.zero;
      fx.localRotation = Quaternion.identity;

      unlockFx.Play();
    }

    // Without an unlock sprite, a hit target's icon is hidden; otherwise the sprite switches and
    // visibility follows iconsVisible.
    if (unlocked && !unlockIcon)
    {
      icons[target].enabled = false;
    }
    else
    {
      icons[target].spriteName = !unlocked ? lockIcon.spriteName : unlockIcon.spriteName;
      icons[target].enabled = _iconsVisible;
    }
  }

  void LateUpdate()
  {
    var cam = NGUITools.FindCameraForLayer(uiLayer);
    if (cam)
    {
      foreach (GameObject i in icons.Keys)
      {
        UISprite icon = icons[i];

        if (icon.enabled)
        {
          // Maps the world position to screen space through the main camera, then into the NGUI
          // camera's world space, and zeroes local z so the icon stays on the UI plane.
          var target = Camera.main.WorldToScreenPoint(i.transform.position);
          var newSpritePos = cam.ScreenToWorldPoint(target);
          icon.transform.position = newSpritePos;
          var pos = icon.transform.localPosition;
          pos.z = 0f;
          icon.transform.localPosition = pos;
        }
      }
    }
  }

  public void AllTargetsDestroyed()
  {
    if (allTargetsDestroyedAnim)
    {
      allTargetsDestroyedAnim.Play(allTargetsDestroyedAnim.clip.name);
    }

    foreach(Message i in onAllTargetsDestroyed)
    {
      i.listener.SendMessage(i.message);
    }
  }

  void OnDestroy()
  {
    this.UnregisterDependency(targetName);
    foreach (UISprite i in icons.Values)
    {
      if (i)
      {
        Destroy(i.gameObject);
      }
    }
    icons.Clear();
  }

  public GameObject GetCurrentTarget()
  {
    if (!allTargetsDestroyed)
    {
      // The current target is the one whose index equals the hit count, which assumes hits follow
      // list order.
      return targets[hitedTargets.Count];
    }

    return null;
  }

  public void HitTarget(GameObject target)
  {
    // Objects outside targets and repeat hits are ignored, so hitedTargets holds no duplicates.
    if (targets.Contains(target))
    {
      if (!hitedTargets.Contains(target))
      {
        UpdateTargetState(target, true);
        hitedTargets.Add(target);
      }
    }
  }
}
