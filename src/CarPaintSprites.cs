/*
 * Holds named folders of paint sprites and exposes the last awakened instance as me, which
 * CarGarageUI reads to build its picker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CarPaintSprites : MonoBehaviour {
    public static CarPaintSprites me;
    [Serializable]
    public class Folder {
        public string name;
        public List<Sprite> sprites = new List<Sprite>();
    }
    public List<Folder> folders = new List<Folder>();

    void Awake() {
        me = this;
    }
}
