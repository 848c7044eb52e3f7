/*
 * Spawns a burst of sprinkle objects at the pointer when the player clicks this object, once a
 * sprinkle style has been chosen through displayIndex. Setting displayIndex loads that style's
 * sprite variants. Update turns each left click that is not over UI into a call to
 * generateDropItem. That method parents the drops under container, gives them this object's
 * polygon collider, and tracks them until they report their destruction or ClearAll removes them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DrawSprinkle : MonoBehaviour
{
    public Transform dropSprinklePrefab;
    public event Action OnClick;
    public string sortName = "sprinkles";
    public int generateCount = 10;
    SpriteRenderer renderDisplay;
    PolygonCollider2D col;
    List<Transform> dropSprinkles = new List<Transform>();
    List<Sprite> dropSprinkleSprites = new List<Sprite>();
    int _displayIndex = 0;
    public Transform container;

    /// <summary>
    /// Number of sprite variants for each style, indexed by displayIndex - 1, so valid styles run
    /// from 1 to the array length (15 here).
    /// </summary>
    public int[] sprinkleCount = {
        2,2,1,2,1,
        2,2,1,3,2,
        2,2,3,1,3
    };

    public int displayIndex
    {
        get
        {
            return _displayIndex;
        }
        set
        {
            // Sprites reload only when the value changes; a value of 0 or below disables drawing
            // in Update.
            if (_displayIndex != value)
            {
                _displayIndex = value;
                loadSprinkleSprite();

            }
        }
    }

    void Start()
    {
        if (renderDisplay == null)
        {
            renderDisplay = this.GetComponent<SpriteRenderer>();
        }

        if (col == null)
        {
            col = this.GetComponent<PolygonCollider2D>();
        }
    }

    string getSprinkleUrl()
    {
        return "Image/decoration/" + sortName + "/" + sortName + _displayIndex + "_";
    }

    /// <summary>
    /// Empties the previous list first. For example, sortName "sprinkles" with displayIndex 9 gives
    /// sprinkleCount[8] = 3, so sprites load from "Image/decoration/sprinkles/sprinkles9_1", "_2"
    /// and "_3".
    /// </summary>
    void loadSprinkleSprite()
    {
        if (_displayIndex <= 0)
            return;

        dropSprinkleSprites.RemoveAll((spr) =>
        {
            return true;
        });
       
        for (int i = 0; i < sprinkleCount[_displayIndex - 1]; i++)
        {
            string url = getSprinkleUrl() + (i + 1);
            Debug.Log("url: " + url);
            Sprite sp = SpriteLoader.LoadSprite(url);
            dropSprinkleSprites.Add(sp);           
        }
    }

    void generateDropItem()
    {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Shake sprinkles.mp3"), 1, 0, true);
        Transform container = this.container;
        for (int i = 0; i < generateCount; i++)
        {
            Transform tf = Instantiate<Transform>(dropSprinklePrefab);
            tf.parent = container;
            // Each drop starts at the pointer's world position, moved to the container's depth and
            // shifted up to half a unit left or right.
            Vector3 target = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            target.z = container.position.z;

            target.x = UnityEngine.Random.Range(-0.5f, 0.5f) + target.x;
            tf.position = target;
            var drop = tf.GetComponent<DropItem>();
            // Drops take the current col, so RefreshSprinkleArea affects only drops spawned after
            // it runs.
            drop.triggerCollider = col;
            drop.OnDestory += onDropItemDestory;
            tf.localScale = Vector3.one;
            // If no sprites are loaded, the prefab's own sprite is kept.
            if (dropSprinkleSprites.Count > 0)
            {
                tf.GetComponent<SpriteRenderer>().sprite = dropSprinkleSprites[UnityEngine.Random.Range(0, dropSprinkleSprites.Count)];
            }
            dropSprinkles.Add(tf);
        }
        // Requires a DecorationContainer on container; restacking gives every drop its own z.
        container.GetComponent<DecorationContainer>().RefreshChildZPosition();
        if (OnClick != null)
        {
            OnClick();
        }
    }

    void onDropItemDestory(GameObject go)
    {
        dropSprinkles.Remove(go.transform);
    }

    public void ClearAll()
    {
        foreach (var item in dropSprinkles)
        {
            Destroy(item.gameObject);
        }
        dropSprinkles.RemoveAll((Transform) =>
        {
            return true;
        });
    }

    void Update()
    {
        if (_displayIndex <= 0)
            return;
        if (InputUtil.CheckMouseOnUI())
        {
            return;
        }

        if (Input.GetMouseButtonDown(0) && GetComponent<Collider2D>().enabled)
        {
            Debug.Log("DrawSprinkle");
            generateDropItem();
        }
    }

    /// <summary>
    /// Replaces the collider with a new PolygonCollider2D, which Unity outlines from the current
    /// sprite, so call this after the displayed sprite changes.
    /// </summary>
    public void RefreshSprinkleArea()
    {
        if (col)
        {
            Destroy(col);
            col = null;
        }
            
        col = this.gameObject.AddComponent<PolygonCollider2D>();
        col.isTrigger = false;
    }
}
