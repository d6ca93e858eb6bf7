/*
 * Climbs two parents to the grandparent's GachaAni and starts its card fly-out; a missing
 * component throws.
 */
using UnityEngine;

public class GachaToyBoxJump : MonoBehaviour
{
    public void ParentCardFlyOut()
    {
        GameObject parent  = gameObject.transform.parent.gameObject;
        GameObject parent2 = parent.transform.parent.gameObject;
        GachaAni gachaAni = parent2.GetComponent<GachaAni>();
        gachaAni.CardFlyOut();
    }
}
