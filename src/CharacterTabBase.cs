/*
 * Base class for one category tab. Subclasses draw their content and show or hide it through
 * SetClickTab. The base places the tab header and reports clicks to onClickCategory with tabIndex.
 */
using UnityEngine;

/// <summary>
/// キャラ別ビンゴカテゴリ表示
/// </summary>
public abstract class CharacterTabBase : MonoBehaviour
{
    public int tabIndex = 1;
    private int tabIndexMax = 7;

    public DelegateOnClickCategory onClickCategory;

    public abstract void Draw();
    protected abstract void SetClickTab(bool isActive);
    
    protected void SetTabTransform(GameObject tabObj)
    {
        // Tabs 1 to 6 sit 145 units apart, and tabIndex equal to tabIndexMax (7) goes to 871. For
        // example, tab 3 gives posX 290 and local x -145.5, and tab 7 gives x 435.5.
        float posX = (tabIndex != this.tabIndexMax) ? (145f * (tabIndex - 1)) : 871f;
        tabObj.transform.localPosition = new Vector3(-435.5f + posX, 189f, 0f);
        tabObj.SetActive(true);
    }
    public void IsTabActive(bool isActive)
    {
        this.SetClickTab(isActive);
    }
    public virtual void OnClickBingoMount(int bingoIndex)
    {
    }
    public virtual void OnClickCategory(GameObject go)
    {
        onClickCategory(this.tabIndex, false);
    }
}
