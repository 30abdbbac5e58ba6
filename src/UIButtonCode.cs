/*
 * Keeps a rectangle describing a button's box collider in the parent's local space. The collider
 * is found lazily or on enable. Assigning a BoxCollider scales its center and size by the
 * transform's local scale, adds the local position and stores the lower-left corner and size.
 * Setting isDynamic recomputes the rectangle every time the object is enabled.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Button Code")]
public class UIButtonCode : MonoBehaviour
{
    public bool isDynamic;

    public Transform _cachedTrans;
    public Transform cachedTrans { get { return _cachedTrans; } protected set { _cachedTrans = value; } }

    public Collider _buttonCollider;
    public Collider buttonCollider { get {
        if (null == _buttonCollider)
        {
            // Goes through the setter so the rectangle is computed as a side effect of the first
            // read.
            buttonCollider = GetComponent<Collider>();
        }
        return _buttonCollider; }
        protected set {
            _buttonCollider = value;

            var bc = value as BoxCollider;
            if (bc)
            {
                var trans = cachedTrans;
                var itrans = (Vector2)bc.center;
                var trpos = (Vector2)trans.localPosition;
                var itsize = (Vector2)bc.size;
                var trscale = (Vector2)trans.localScale;
                var itsize_recover = trscale; itsize_recover.x *= itsize.x; itsize_recover.y *= itsize.y;
                // Example: localPosition (100,50), scale (2,2), center (0,0) and size (40,20) give
                // size (80,40), center (100,50) and rectangle (60, 30, 80, 40). Z values are
                // dropped by the Vector2 casts.
                var boff = trpos; boff.x += trscale.x * itrans.x; boff.y += trscale.y * itrans.y;
                var buttonCenterOffset = itsize_recover / 2;
                boff -= buttonCenterOffset;

                rect = new Rect(boff.x, boff.y, itsize_recover.x, itsize_recover.y);
            }
        } }
    public Rect _rect;
    public Rect rect { get { return _rect; } protected set { _rect = value; } }

    void Awake()
    {
        if (null == cachedTrans)
            cachedTrans = transform;
    }

    void OnEnable()
    {
        // Colliders other than BoxCollider leave the rectangle unchanged.
        if (null == buttonCollider || isDynamic)
            buttonCollider = GetComponent<Collider>();
    }
}
