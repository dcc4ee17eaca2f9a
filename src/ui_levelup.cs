/*
 * Fills a scroll list by cloning the template "Item" ten times, labelled LINE0 to LINE9, and hides
 * the template afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ui_levelup : ui_base {
    private void Start() {
        RefreshUI();
    }

    private void RefreshUI() {
        var item = transform.Find("Scroll View/Viewport/Content").Find("Item");
        // The template is active while cloning so the clones start active. Each call appends ten
        // more siblings.
        item.gameObject.SetActive(true);

        for (var i = 0; i < 10; ++i) {
            var go = UnityEngine.Object.Instantiate<GameObject>(item.gameObject, item.parent, false);
            var txt = go.transform.Find("Txt_Name").GetComponent<Text>();
            txt.text = "LINE" + i;
        }

        item.gameObject.SetActive(false);
    }

    public void OnBtn_Close() {
        DestroyPanel();
    }

    void Update() {
    }
}
