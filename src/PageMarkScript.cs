/*
 * Shows one page-indicator dot as a tk2d sprite and reports clicks on it with the page index it
 * was given. Init must run before Select or Deselect, because it fetches the sprite those methods
 * change.
 */
using UnityEngine;

public class PageMarkScript : MonoBehaviour {
    /// <summary>
    /// Receives the pageIndex passed to Init when the dot is clicked.
    /// </summary>
    public delegate void ClickPageMarkHandler(int pageIndex);
    private const string PAGE_OPENED_SPRITE = "page_dot_up";
    private const string PAGE_CLOSED_SPRITE = "page_dot_down";

    private tk2dSprite spriteInstance;
    private ClickPageMarkHandler clickHandler;
    private int pageIndex;

    public void Init(int pageIndex, ClickPageMarkHandler clickHandler) {
        spriteInstance = gameObject.GetComponent<tk2dSprite>();
        this.clickHandler = clickHandler;
        this.pageIndex = pageIndex;
    }

    public void Deselect() {
        spriteInstance.SetSprite(PAGE_CLOSED_SPRITE);
    }

    public void Select() {
        spriteInstance.SetSprite(PAGE_OPENED_SPRITE);
    }

    /// <summary>
    /// Unity calls this when a mouse press that began on this object's collider is released. With
    /// no handler set, the click is ignored.
    /// </summary>
    private void OnMouseUp() {
        if (clickHandler != null) clickHandler(pageIndex);
    }
}
