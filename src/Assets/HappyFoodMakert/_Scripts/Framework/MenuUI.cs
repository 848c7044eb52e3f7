/*
 * Pops the bg panel open by scaling it from zero to one and closes it on the next mouse press.
 * m_Shown turns true only in the open tween's completion callback, so presses during the pop-in
 * are ignored. SetItemFinished finds a child of bg by path and activates it.
 */
using UnityEngine;
using DG.Tweening;

// 配料菜单（物体 tag 为 "Menu"）：bg 下每种配料一个子物体（以配料名命名），做好后显示其子物体 "Check"
// Show 弹出菜单，点任意处收起
public class MenuUI : MonoBehaviour
{
    /// <summary>
    /// Member names are used as child object names under bg, so renaming a member breaks the lookup
    /// in SetItemFinished.
    /// </summary>
    public enum Ingredient
    {
        butter50g,
        yeast2drops,
        vanilla2drops,
        sugar5g,
        salt5g,
        milk_500ml,
        icing_sugar_5g,
        flour1kg,
        egg3,
        food_coloring2x3,
        cream300ml,
        rose_jam_50g,
        frosting_pen10g,
        friut200g,
        watermelon1kg,
        rainbow_sprinkles100g,
        dry_flower_petals_50g,
        confectioners_suga100g
    }

    public Transform bg;

    private bool m_Shown;

    public void Show()
    {
        // Earlier tweens are killed without completing, so a running close tween cannot deactivate
        // bg after this open has started.
        bg.DOKill();
        bg.gameObject.SetActive(true);
        bg.localScale = Vector3.zero;
        bg.DOScale(Vector3.one, 0.5f).OnComplete(() => {
            m_Shown = true;
        });
    }

    void Update()
    {
        // Any left press closes the menu, including a press on the menu itself.
        if (m_Shown && Input.GetMouseButtonDown(0))
        {
            m_Shown = false;
            bg.DOScale(Vector3.zero, 0.3f).OnComplete(() => {
                bg.gameObject.SetActive(false);
            });
        }
    }

    public void SetItemFinished(Ingredient id)
    {
        // The enum value turns into its name, so Ingredient.sugar5g gives the path
        // "sugar5g/Check"; a missing child is ignored.
        Transform check = bg.Find(id + "/Check");
        if (check != null)
        {
            check.gameObject.SetActive(true);
        }
    }
}
