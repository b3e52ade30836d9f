/*
 * Applies a sorting order to a subtree. UI objects get an overriding Canvas at order plus a root
 * order. Other objects shift their renderers' sorting orders by the change in root order. Start
 * applies root order 0 unless ApplySortingOrderInViewTree has already set one.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDepth : MonoBehaviour {
    public int order;
    public bool isUI;

    /// <summary>
    /// -1 marks that no root order has been applied yet.
    /// </summary>
    int rootOrder = -1;

	// Use this for initialization
	void Start () {
        if (rootOrder < 0)
        {
            SetOrder(rootOrder = 0);
        }
	}

    void SetOrder(int rootOrder)
    {
        if (isUI)
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null)
            {
                canvas = gameObject.AddComponent<Canvas>();
            }
            canvas.overrideSorting = true;
            // For example, order 3 under root order 100 sorts at 103.
            canvas.sortingOrder = order + rootOrder;
        }
        else
        {
            // Renderers shift by the change from the previously applied root order (0 before any),
            // so repeated calls do not stack.
            SetRenderOrder(transform, rootOrder - Mathf.Max(this.rootOrder, 0));
        }

        this.rootOrder = rootOrder;
    }

    static void SetRenderOrder(Transform t, int rootOrderDelta)
    {
        Renderer renderer = t.GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.sortingOrder += rootOrderDelta;
        }

        for (int i = 0; i < t.childCount; ++i)
        {
            SetRenderOrder(t.GetChild(i), rootOrderDelta);
        }
    }


    /// <summary>
    /// Each UIDepth in the subtree gets the same root order; for renderers, a first call with 10
    /// shifts them by 10, and a later call with 15 shifts them only by 5.
    /// </summary>
    public static void ApplySortingOrderInViewTree(Transform t, int rootOrder)
    {
        UIDepth depth = t.GetComponent<UIDepth>();
        if (depth != null)
        {
            depth.SetOrder(rootOrder);
        }
        for (int i = 0; i < t.childCount; ++i)
        {
            ApplySortingOrderInViewTree(t.GetChild(i), rootOrder);
        }
    }
}
