/*
 * Item pickups share this base class. When the object is enabled, the subclass first sets its
 * default and current type. The base then checks the adult skill effects and may convert the item
 * to another type: it swaps the animator controller and adds the matching subclass component. When
 * a Player or Shadow collider enters, only the component whose default type equals its current
 * type runs its pickup effect, and then the object deactivates. On disable, the animator is
 * restored and the components added for conversion are destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemBaseController : MonoBehaviourExtends
{
    public RuntimeAnimatorController itemDash;
    public RuntimeAnimatorController itemMagnet;
    public RuntimeAnimatorController itemLadder;
    public RuntimeAnimatorController itemGiant;

    protected enum Item
    {
      Dash, Magnet, Ladder, Giant
    }
    protected Item defaultItemType;
    protected Item currentItemType;

    protected Dictionary<Item, RuntimeAnimatorController> cache =
          new Dictionary<Item, RuntimeAnimatorController>(4);

    private void OnEnable()
    {
      OnEnableImpl();
    }

    private void OnDisable()
    {
      OnDisableImpl();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
      // A converted item's original component returns here, so that only the component added by
      // ChangeItemType applies the pickup.
      if (defaultItemType != currentItemType) {
        return;
      }
      if (!other.tag.Equals("Player") && !other.tag.Equals("Shadow")) {
        return;
      }

      OnTriggerEnter2DImpl(other);
      // Deactivating runs OnDisable, which resets any conversion before the object is reused.
      gameObject.SetActive(false);
    }

    protected virtual void OnEnableImpl()
    {
      // The skills are checked in this order and the first enabled one wins: with both the rocket
      // and the magnet skill on, the item becomes Dash.
      if (EffectUtil.IsEnableAdultSkill(EffectBase.Type.Item_ChangeRocket)) {
        ChangeItemType(Item.Dash);
      }
      else if (EffectUtil.IsEnableAdultSkill(EffectBase.Type.Item_ChangeMagnet)) {
        ChangeItemType(Item.Magnet);
      }
      else if (EffectUtil.IsEnableAdultSkill(EffectBase.Type.Item_ChangeLadder)) {
        ChangeItemType(Item.Ladder);
      }
      else if (EffectUtil.IsEnableAdultSkill(EffectBase.Type.Item_ChangeGiant)) {
        ChangeItemType(Item.Giant);
      }
    }

    protected virtual void OnDisableImpl()
    {
      ResetItemType();
    }

    protected virtual void OnTriggerEnter2DImpl(Collider2D other)
    {
    }

    protected void ChangeItemType(Item itemType)
    {
      // The added component's own OnEnableImpl also reaches this method with its own type, and it
      // stops here, which keeps conversion from repeating.
      if (currentItemType == itemType) {
        return;
      }
      currentItemType = itemType;
      animator.runtimeAnimatorController = 
          GetRuntimeAnimatorController(currentItemType);
      switch (currentItemType) {
        case Item.Dash:
          // AddComponent on an active object runs the new component's OnEnable at once, and that
          // sets its default and current type to Dash.
          gameObject.AddComponent<ItemDashController>();
          break;
        case Item.Magnet:
          gameObject.AddComponent<ItemMagnetController>();
          break;
        case Item.Ladder:
          gameObject.AddComponent<ItemLadderController>();
          break;
        case Item.Giant:
          gameObject.AddComponent<ItemGiantController>();
          break;
      }
    }

    protected void ResetItemType()
    {
      // An item that was never converted has nothing to undo.
      if (defaultItemType == currentItemType) {
        return;
      }
      animator.runtimeAnimatorController = 
          GetRuntimeAnimatorController(defaultItemType);

      // A component is destroyed only for a type whose change skill is present in the effect
      // dictionary, and never for the default type, because that component belongs to the object
      // itself.
      var s = RunParameter.instance.adultSkillEffect;

      if (defaultItemType != Item.Dash && s.ContainsKey(EffectBase.Type.Item_ChangeRocket)) {
        Destroy(GetComponent<ItemDashController>());
      }
      if (defaultItemType != Item.Magnet && s.ContainsKey(EffectBase.Type.Item_ChangeMagnet)) {
        Destroy(GetComponent<ItemMagnetController>());
      }
      if (defaultItemType != Item.Ladder && s.ContainsKey(EffectBase.Type.Item_ChangeLadder)) {
        Destroy(GetComponent<ItemLadderController>());
      }
      if (defaultItemType != Item.Giant && s.ContainsKey(EffectBase.Type.Item_ChangeGiant)) {
        Destroy(GetComponent<ItemGiantController>());
      }
    }

    protected RuntimeAnimatorController GetRuntimeAnimatorController(Item itemType)
    {
      // Each type's controller is cloned on first request and the clone is reused afterwards. The
      // cache is per component, so each added component builds its own.
      if (!cache.ContainsKey(itemType)) {
        switch (itemType) {
          case Item.Dash:
            cache[itemType] = Instantiate(itemDash);
            break;
          case Item.Magnet:
            cache[itemType] = Instantiate(itemMagnet);
            break;
          case Item.Ladder:
            cache[itemType] = Instantiate(itemLadder);
            break;
          case Item.Giant:
            cache[itemType] = Instantiate(itemGiant);
            break;
        }
      }
      return cache[itemType];
    }
}
