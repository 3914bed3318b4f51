/*
 * Keeps an ordered list of sticker items for a car and paints them into a 512x512 render texture.
 * A hidden orthographic camera sees no scene layers; its single command buffer redraws the car's
 * body-material meshes once per item, each time with that item's material and camera pose. Editing
 * calls add, clone or remove items and then call UpImage, which draws at once and arms a short
 * countdown that Update uses to switch the camera off again. SaveLoad writes or reads the flag,
 * base color and items under a "CarPaint" XML element, and a load rebuilds the list and redraws.
 * The camera and texture are made on the first draw and destroyed by SetUsed(false) or OnDestroy.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using UnityEngine.Rendering;

// ชุด script จัดการสติ๊ก ของหรถ
// แต่ละ Item (สติ๊ก) ถูกกำหนด ไว้ โดยวางที่ศูนย์กลาง ของรถ บางด้าน
// จะมี เลขชี้ ปรับ ตำแหน่ง และ หมุน เจ้าไอตัว item นั้น
// เมื่อ กด วางตัว item นั้น จะถูกบันทึกเป็น สเตท เซฟก็รู้ โดย แพทเทินการบันทึก XML
// และ ตัว XML จะถูกเรียกมาในตอนหลัง เพื่อ แสดง สติ๊ก ณ ตำแหน่งนั้น


// ทำงาน ด้วย วิธี การ ให้ กล้องที่ ทับ อยู่บน รถ เพ่งบนจุดนั้น แล้ว วนตามจุดบน ก็จะได้ ภาพสติ๊กต่างๆ เหนือ ไอ เท็บอุบ ของรถ
// ภาพที่ว่า จะ ถูกเอาไปใช้ ในตอนหลัง






public class CarPaintItems : MonoBehaviour, SaveLoad
{

    public Shader CarPaintShader; //shader

    public Color baseColor; //สีรางแรก

    public List<Item> items = new List<Item>();

    bool isUsed = true;

    Camera cam;

    /// <summary>
    /// Frame countdown set by UpImage: at 1, the next Update leaves it at 0 and draws again, and
    /// the one after reaches -1 and disables the camera.
    /// </summary>
    int disableCam;

    internal RenderTexture textureRt; //แคนวาส

    // set xml
    public void SaveLoad(XmlElement _el, bool isSave)
    {
        // Saving always creates the element; loading looks it up, and when it is absent nothing is
        // changed.
        XmlElement xml = isSave ? nHelp.Add(_el, "CarPaint") : nHelp.Get(_el, "CarPaint");
        if (xml != null)
        {
            nHelp.NowSave(xml, isSave);
            if (isSave)
            {
                nHelp.SetBool(xml, "isUsed", isUsed);
                nHelp.SetColor(xml, "baseColor", baseColor);

                XmlElement elItems = nHelp.Add(xml, "Items");
                for (int i = 0; i < items.Count; i++)
                    items[i].SaveLoad(nHelp.Add(elItems, "Item"), isSave);

            }
            else
            {
                isUsed = nHelp.GetBool(xml, "isUsed", true);
                baseColor = nHelp.GetColor(xml, "baseColor");
                XmlElement elItems = nHelp.Get(xml, "Items");
                // Loaded items replace the whole list, and the old items' materials are destroyed;
                // the new ones are built on the next draw.
                foreach (Item old in items)
                    if (old.usedMat) Destroy(old.usedMat);
                items.Clear();
                // Each child node becomes one Item through its XML constructor, in document order,
                // which is also draw order.
                for (XmlNode node = elItems.FirstChild; node != null; node = node.NextSibling)
                    items.Add(new Item(node as XmlElement));
                UpImage();
            }
        }
    }


    private void OnDestroy()
    {
        RemovCam();
    }

    private void Update()
    {
        if (!cam) return;

        // The camera stays enabled for one more Update after UpImage, so DrawAll records again
        // while it still renders.
        if ((--disableCam) < 0)
            cam.enabled = false;

        if (cam.enabled)
            DrawAll();
    }


    // set userd
    internal void UpImage()
    {

        if (isNeedUse())
            DrawAll();
        // Set even when nothing was drawn, so a camera left from an earlier draw is switched off
        // soon after.
        disableCam = 1; //กล้็อง รอบเดียวป้ด;
    }

    internal bool isNeedUse()
    {
        // Painting is skipped when switched off or when there are no items.
        return (isUsed && items.Count > 0);
    }



    // generate item
    public Item AddItem(Sprite setSprite)
    {
        Item item = new Item();
        // New items start at one fixed pose in the car's local space, rotated 90 degrees on x.
        item.pos = new Vector3(0, 0.6f, 1.54f);
        item.rot = new Vector3(90, 180, 0);

        item.size = 0.4f;
        item.acpect = 1.0f;

        item.sprite = setSprite;

        item.color = Color.white;

        items.Add(item);

        UpImage();

        return item;
    }

    // remove
    public Item Remove(Item item)
    {
        if (item != null)
        {

            if (item.usedMat)
                Destroy(item.usedMat);
            // The item that slides into the removed slot is returned, or the new last item when
            // the last was removed; with three items, removing index 2 returns index 1, and
            // removing the only item returns null.
            int nId = items.IndexOf(item);

            items.RemoveAt(nId); // ลบ

            if (nId >= 0 && nId < items.Count)
                return items[nId];

            if (items.Count > 0)
                return items[items.Count - 1];

        }
        return null;
    }

    // clone
    public Item Clone(Item of)
    {

        // Copies the editable settings only; material, cached sprite and texture aspect are
        // rebuilt on the next draw because usedSpriteMat starts null.
        Item item = new Item();
        item.pos = of.pos;
        item.rot = of.rot;

        item.size = of.size;
        item.acpect = of.acpect;

        item.sprite = of.sprite;

        item.color = of.color;

        item.isSymetry = of.isSymetry;
        item.isFlipX = of.isFlipX;
        item.isFlipY = of.isFlipY;

        item.depth = of.depth;

        // The copy goes directly after the original, so it draws just above it.
        items.Insert(items.IndexOf(of) + 1, item);

        UpImage();

        return item;
    }

    // sort id
    internal void Move(Item editItem, bool toEnd)
    {
        // Swaps with one neighbour; at either end nothing changes, and no redraw is triggered
        // here.
        int nId = items.IndexOf(editItem);
        if (toEnd)
        {
            if (nId + 1 < items.Count)
            {
                var curTemp = items[nId + 1];
                items[nId + 1] = editItem;
                items[nId] = curTemp;
            }
        }
        else
        {
            if (nId > 0)
            {
                var curTemp = items[nId - 1];
                items[nId - 1] = editItem;
                items[nId] = curTemp;
            }
        }
    }

    internal Item SelectChange(Item editItem, bool isNext)
    {

        int nId = items.IndexOf(editItem);
        if (isNext)
        {
            // Selection wraps: past the last item it returns the first, before the first it
            // returns the last.
            return (nId + 1 < items.Count) ? items[nId + 1] : items[0];
        }
        else
        {
            return (nId > 0) ? items[nId - 1] : items[items.Count - 1];
        }
    }

    // init realtime paint GPU
    void InitRenderCam()
    {
        if (cam)
            return;

        GameObject go = new GameObject("Cam render paint");
        go.transform.SetParent(transform);
        cam = go.AddComponent<Camera>();
        // Orthographic, so a sticker's size does not change with its distance from the surface.
        cam.orthographic = true;  //ไม้มีมุมหัน


        // No automatic clear and an empty culling mask: the camera renders no scene objects, and
        // only the command buffer writes to the texture.
        cam.clearFlags = CameraClearFlags.Nothing;
        cam.cullingMask = 0;
        cam.renderingPath = RenderingPath.Forward;

        cam.hdr = false; //buffer จะเก็บแบบไหน   //low flow
        cam.useOcclusionCulling = false; // ค้นหา กัน ตัด อะไรๆ ในกล้อง


        CommandBuffer buf = new CommandBuffer();
        buf.name = "CarPaint";

        // DrawAll later fetches this buffer as the first one at AfterEverything, so this must stay
        // the only buffer added there.
        cam.AddCommandBuffer(CameraEvent.AfterEverything, buf);




        ///  and buffer

        textureRt = new RenderTexture(512, 512, 0);


    }

    public void DrawAll()
    {
        ///// init

        InitRenderCam();

        CarMaterial carMat = GetComponent<CarMaterial>();
        Material bodyMat = carMat.body.usedMatreial;

        ////// set value

        cam.targetTexture = textureRt;
        cam.enabled = true;
        // Commands are recorded again on each draw, so the old ones are cleared first.
        CommandBuffer buf = cam.GetCommandBuffers(CameraEvent.AfterEverything)[0];


        buf.Clear();


        // Clears color only, to baseColor; the texture has no depth buffer.
        buf.ClearRenderTarget(false, true, baseColor);

        MeshFilter[] arr = GetComponentsInChildren<MeshFilter>();


        // change every time
        for (int i = 0; i < items.Count; i++)
        {
            Item item = items[i];


            if (item.usedMat == null) //first
            {
                item.usedMat = new Material(CarPaintShader);
                item.usedMat.name = "CarPaint.Item";
            }

            // set mat img
            if (item.sprite)
            {
                if (item.usedSpriteMat != item.sprite || item.usedMat.mainTexture != item.sprite.texture)
                {

                    Texture2D tex = item.sprite.texture;


                    item.usedSpriteMat = item.sprite;
                    item.usedMat.mainTexture = tex;

                    Vector2 vecSize = new Vector2(tex.width, tex.height);

                    // Maps the sprite's pixel rectangle to UV space; a 256x256 rect at (256,0) in
                    // a 1024x512 texture gives offset (0.25,0) and scale (0.25,0.5).
                    item.usedMat.mainTextureOffset = nHelp.Div(item.sprite.textureRect.position, vecSize);
                    item.usedMat.mainTextureScale = nHelp.Div(item.sprite.textureRect.size, vecSize);

                    item.texAcpect = nHelp.GetSizeAcpect(item.sprite);
                }
            }





            // set realtime render cam
            item.usedMat.color = item.color;
            // Orthographic size is half the view height, so size 0.4 covers 0.8 units vertically;
            // width is that times the aspect.
            cam.orthographicSize = item.size;
            cam.aspect = item.acpect * item.texAcpect;

            // Near at -depth and far at +depth capture a slab 2*depth thick centred on the camera,
            // so only surface near the sticker plane is painted.
            cam.farClipPlane = item.depth;  //หลุ่และความลึก
            cam.nearClipPlane = -item.depth;


            Quaternion qPaint = Quaternion.Euler(item.rot.x, item.rot.y, -item.rot.z);  //หมุนจริง
            // isFlip
            qPaint *= Quaternion.Euler(item.isFlipY ? 180 : 0, item.isFlipX ? 180 : 0, 0);

            Transform tr = transform;


            // item.pos and the rotation are in the car's local space, so stickers follow the car's
            // transform.
            cam.transform.position = tr.position + (tr.rotation * item.pos);
            cam.transform.rotation = tr.rotation * qPaint;

            DrawIt(item, buf, cam, ref arr, bodyMat);

            // isSymetry
            if (item.isSymetry)
            {

                // Mirrors the position across local x; the rotation negates x and adds 180 on y
                // for the opposite side.
                cam.transform.position = tr.position + tr.rotation * nHelp.Mul(item.pos, new Vector3(-1, 1, 1));
                qPaint = Quaternion.Euler(-item.rot.x, item.rot.y + 180, -item.rot.z);  //หมุนจริง
                // isFlip
                qPaint *= Quaternion.Euler(item.isFlipY ? 180 : 0, item.isFlipX ? 180 : 0, 0);
                cam.transform.rotation = tr.rotation * qPaint;
                DrawIt(item, buf, cam, ref arr, bodyMat);

            }
        }
    }


    // draw effect single item
    void DrawIt(Item item, CommandBuffer buf, Camera cam, ref MeshFilter[] arr, Material mat)
    {
        // Set before each item's meshes are recorded, so every item's draws use that item's camera
        // pose when the buffer runs.
        Matrix4x4 matVP = cam.projectionMatrix * cam.worldToCameraMatrix;
        buf.SetGlobalMatrix("matVP", matVP);

        // choose only same mat! draw each mats
        for (int b = 0; b < arr.Length; b++)
        {
            MeshFilter mf = arr[b];

            // disabled gameobject is not drawn

            if (mf.gameObject.activeInHierarchy)
            {
                // The draw call's own matrix is zero; the world matrix goes in as the global matW
                // and the view-projection as matVP.
                buf.SetGlobalMatrix("matW", mf.transform.localToWorldMatrix);

                Material[] arrMat = mf.GetComponent<MeshRenderer>().sharedMaterials;
                for (int c = 0; c < arrMat.Length; c++)
                {

                    // Only submeshes using the car's body material are drawn, with c as the
                    // submesh index.
                    if (arrMat[c] == mat)
                        buf.DrawMesh(mf.sharedMesh, Matrix4x4.zero, item.usedMat, c);
                }
            }
        }

    }


    public void SetUsed(bool b)
    {
        isUsed = b;
        // Turning off frees the camera and texture; turning on does not redraw by itself.
        if (!isUsed && cam) //remove and skip 
            RemovCam();
    }


    void RemovCam()
    {
        if (!cam) return;

        Destroy(cam.gameObject);
        textureRt.Release();
        textureRt = null;

        // Clearing the reference lets the next DrawAll build a new camera and texture.
        cam = null; //สำคัญ
    }


    //// class ☆☆☆
    [System.Serializable]
    public class Item
    {
        public Vector3 pos;
        public Vector3 rot;

        /// <summary>
        /// Half height of the sticker area, used as the camera's orthographic size.
        /// </summary>
        public float size = 1.0f;
        public float acpect = 1.0f; // scale : frame  : ภาพ บน ดิสเพล อย่างเดียว

        /// <summary>
        /// Half thickness of the painted slab around the sticker plane.
        /// </summary>
        public float depth = 0.5f; //hide part

        public bool isSymetry;
        public bool isFlipX;
        public bool isFlipY;

        public Sprite sprite;
        public Color color = Color.white;//shader

        /// <summary>
        /// Sprite aspect, multiplied into the camera aspect; recomputed only when the sprite
        /// changes.
        /// </summary>
        internal float texAcpect; //mat

        internal Material usedMat;

        /// <summary>
        /// Sprite the material was last set up for, used to detect a changed sprite.
        /// </summary>
        internal Sprite usedSpriteMat;

        internal Item(XmlElement el = null)
        {
            if (el != null)
                SaveLoad(el, false);
        }

        // set xml saves
        public void SaveLoad(XmlElement xml, bool isSave)
        {
            // One call sequence serves both saving and loading; NowSave is given the direction
            // first.
            nHelp.NowSave(xml, isSave);

            nHelp.Vec3(xml, "pos", ref pos);
            nHelp.Vec3(xml, "rot", ref rot);

            nHelp.Float(xml, "size", ref size, 1.0f);
            nHelp.Float(xml, "acpect", ref acpect, 1.0f);
            nHelp.Color(xml, "color", ref color);

            nHelp.Bool(xml, "isSymetry", ref isSymetry, false);
            nHelp.Bool(xml, "isFlipX", ref isFlipX, false);
            nHelp.Bool(xml, "isFlipY", ref isFlipY, false);
            nHelp.Float(xml, "depth", ref depth, 0.5f);

            // Sprites are stored by name only and found again by that name on load.
            if (isSave)
                nHelp.SetString(xml, "sprite.name", sprite ? sprite.name : string.Empty);
            else
                sprite = hResources.FindByName<Sprite>(nHelp.GetString(xml, "sprite.name", string.Empty));

        }

    }

}
