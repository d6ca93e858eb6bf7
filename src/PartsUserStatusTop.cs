/*
 * Groups the level, bag and money parts of the top status bar and refreshes them together. On
 * first use it finds the three child components and passes its parentObj and isModalOpen to the
 * bag and money parts, so their shops open under the same parent and follow the same check. Every
 * public method initializes first, so any of them can be called first.
 */
using UnityEngine;

public class PartsUserStatusTop : MonoBehaviour
{
    public GameObject parentObj;
    public IsModalOpen isModalOpen;
    private bool isInitialize = false;
    private PartsUserLevel userLevel = null;
    private PartsUserBag userBag = null;
    private PartsUserMoney userMoney = null;

    private void Initialize()
    {
        if (isInitialize) { return; }

        // This runs once, so parentObj or isModalOpen values assigned after the first call never
        // reach the children.
        userLevel = transform.FindChild("StatusLevel").GetComponent<PartsUserLevel>();
        userBag = transform.FindChild("StatusBag").GetComponent<PartsUserBag>();
        userBag.parentObj = parentObj;
        userBag.isModalOpen = isModalOpen;
        userMoney = transform.FindChild("StatusGold").GetComponent<PartsUserMoney>();
        userMoney.parentObj = parentObj;
        userMoney.isModalOpen = isModalOpen;

        isInitialize = true;
    }

    public void RefreshAll()
    {
        Initialize();

        RefreshLevel();
        RefreshBag();
        RefreshMoney();
    }

    public void RefreshLevel()
    {
        Initialize();

        userLevel.Refresh();
    }

    public void RefreshBag()
    {
        Initialize();

        userBag.Refresh();
    }

    public void RefreshMoney()
    {
        Initialize();

        userMoney.Refresh();
    }

    public void OnClickGoldShop()
    {
        Initialize();

        userMoney.OnClickGoldShop(gameObject);
    }

    public void OnClickBag()
    {
        Initialize();

        userBag.OnClickBag(gameObject);
    }

    public static void RefreshUserStatus()
    {
        // This static entry point does nothing unless an object named PanelTop exists and has this
        // component.
        GameObject topObj = GameObject.Find("PanelTop");
        if (topObj == null) { return; }

        PartsUserStatusTop statusTop = topObj.GetComponent<PartsUserStatusTop>();
        if (statusTop == null) { return; }

        statusTop.RefreshAll();
    }
}
