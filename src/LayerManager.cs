/*
 * Keeps a stack of named LayerMain layers taken from m_Layers and moves between them with push and
 * pop, each playing an enter or exit animation. While an animation runs, mLayerAnimating blocks
 * pops and clicks, and pushes go into a queue. Each animation's end handler finishes the change,
 * then either pops the next dialog queued for dismissal or runs one queued push, so queued work
 * drains one step per animation. Each pushed layer is drawn 100 sorting orders above the one below
 * it; an opaque layer hides everything beneath it and drops back to order 0. The current layer's
 * bottom edge also follows the stored banner height.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class LayerManager : MonoBehaviour
{
    // Level之间的层级差值.
    public const int SORTING_ORDER_DELTA = 100;

    public Transform m_Container;
    /// <summary>
    /// Every layer that can be pushed; all lookups match on the GameObject name.
    /// </summary>
    public List<LayerMain> m_Layers = new List<LayerMain>();

    /// <summary>
    /// Bottom to top, so the last entry is the exiting layer during a pop and the new current layer
    /// after a push.
    /// </summary>
    private List<LayerMain> mLayerStack = new List<LayerMain>();
    /// <summary>
    /// These three lists run in parallel: index n of each holds one queued push, replayed first in,
    /// first out.
    /// </summary>
    private List<String> mDeferredAddingLayerNames = new List<String>();
    private List<bool> mDeferredAddingLayerAnimates = new List<bool>();
    private List<Message> mDeferredAddingLayerMessages = new List<Message>();
    /// <summary>
    /// Parallel lists of dialogs waiting to be popped one after another, with the animate flag for
    /// each.
    /// </summary>
    private List<LayerMain> mDisappearingLayers = new List<LayerMain>();
    private List<bool> mDisappearingLayersAnimates = new List<bool>();

    public TextAsset m_LayerDefaultEnterAnimation;
    public TextAsset m_LayerDefaultExitAnimation;
    public TextAsset m_DialogDefaultEnterAnimation;
    public TextAsset m_DialogDefaultExitAnimation;

    private LayerMain mCurrentLayer;
    /// <summary>
    /// True from the start of a push or pop until its animation end handler runs.
    /// </summary>
    private Boolean mLayerAnimating = false;
    /// <summary>
    /// Half-open range [begin, end) of stack entries that PopToLayer marks for removal after the
    /// next enter animation; 0 and 0 means none.
    /// </summary>
    private int mLayerToRemoveBegin;
    private int mLayerToRemoveEnd;
    private bool mIsAppPausing = false;
    [NonSerialized]
    public int mBannerHeight;
    private BannerLayoutAnimation mBannerLayoutAnimation;

    /// <summary>
    /// Input goes to the top layer, or to the layer right below it when the top is not opaque, and
    /// never while an animation runs.
    /// </summary>
    public bool CanClick(LayerMain layerMain)
    {
        if (mLayerAnimating)
            return false;
        if (layerMain == mCurrentLayer)
            return true;
        if (mLayerStack.Count >= 2 && mLayerStack[mLayerStack.Count - 2] == layerMain
                && !mLayerStack[mLayerStack.Count - 1].IsOpaque())
            return true;
        return false;
    }

    public LayerMain GetCurrentLayer()
    {
        return mCurrentLayer;
    }

    public Boolean IsCurrentLayer(string layer)
    {
        return mCurrentLayer != null && mCurrentLayer.name == layer;
    }

    private void SetLayerSortingOrder(LayerMain layer, int order)
    {
        Canvas canvas = layer.GetComponent<Canvas>();
        if (canvas == null)
        {
            // A nested Canvas needs its own GraphicRaycaster, or its children stop receiving
            // clicks.
            canvas = layer.gameObject.AddComponent<Canvas>();
            layer.gameObject.AddComponent<GraphicRaycaster>();
        }
        canvas.overrideSorting = true;
        canvas.sortingOrder = order;
        // Stored on the layer so the next push can add SORTING_ORDER_DELTA to it.
        layer.sortingOrder = order;

        UIDepth.ApplySortingOrderInViewTree(layer.transform, order);
    }
    
    /// <summary> * Push a new layer to the stack.
    /// *
    /// * @param layer
    /// * @return </summary>
    public LayerMain PushLayer(string layer)
    {
        return PushLayer(layer, true, null);
    }

    public LayerMain PushLayer(string layer, Message msg)
    {
        return PushLayer(layer, true, msg);
    }

    public LayerMain PushLayer(string layer, Boolean animate)
    {
        return PushLayer(layer, animate, null);
    }

    public LayerMain PushLayer(string layer, Boolean animate, Message msg)
    {
        // Pushing the current layer again plays no animation and only delivers the message.
        if (IsCurrentLayer(layer))
        {
            if (msg != null)
                DispatchMessage(layer, msg);
            return mCurrentLayer;
        }

        if (mLayerAnimating)
        {
            // Queued at most once per name; a second push of a queued name is dropped along with
            // its animate flag and message.
            if (!mDeferredAddingLayerNames.Contains(layer))
            {
                mDeferredAddingLayerNames.Add(layer);
                mDeferredAddingLayerAnimates.Add(animate);
                mDeferredAddingLayerMessages.Add(msg);
            }
            return null;
        }
        mLayerAnimating = true;

        // 如果层曾经出现在层栈中, 移除旧的.
        for (int i = 0; i < mLayerStack.Count - 1; i ++)
        {
            if (mLayerStack[i].name == layer)
            {
                mLayerStack.RemoveAt(i);
                break;
            }
        }

        for (int i = 0; i < m_Layers.Count; i ++)
        {
            if (m_Layers[i].name == layer)
            {
                if (mCurrentLayer != m_Layers[i])
                {
                    // With no current layer the first push gets order 100; on top of order 200 it
                    // gets 300.
                    int order = mCurrentLayer == null ? 0 : mCurrentLayer.sortingOrder;
                    mCurrentLayer = m_Layers[i];
                    mLayerStack.Add(m_Layers[i]);
                    m_Layers[i].transform.SetAsLastSibling();
                    m_Layers[i].gameObject.SetActive(true);
                    SetLayerSortingOrder(m_Layers[i], order + SORTING_ORDER_DELTA);
                    m_Layers[i].OnShow();
                    // Passes the stored height, so the bottom offset snaps into place without
                    // animating.
                    SetBannerHeightInLocal(mBannerHeight);
                }

                TextAsset enterAnimation = m_Layers[i].m_EnterAnimation;
                if (enterAnimation == null)
                {
                    enterAnimation = m_Layers[i].IsDialog() ? m_DialogDefaultEnterAnimation : m_LayerDefaultEnterAnimation;
                }
                // The first layer on the stack, or a push with animation off, finishes at once
                // through OnEnterAnimationEnd, which also clears mLayerAnimating.
                if (animate && enterAnimation != null && mLayerStack.Count > 1)
                {
                    KeyFrameAnimation anim = UIAnimationManager.StartAnimation(enterAnimation, m_Layers[i].transform);
                    anim.endListener = OnEnterAnimationEnd;
                    if (m_Layers[i].m_NormalAnimation)
                    {
                        anim.nextAnimation = m_Layers[i].m_NormalAnimation;
                    }
                }
                else
                {
                    OnEnterAnimationEnd(null);
                }

                // The message arrives after OnShow, while the enter animation may still be
                // running.
                if (msg != null)
                    DispatchMessage(layer, msg);

                return m_Layers[i];
            }
        }
        // Unknown names throw; the stack is left free for later pushes and pops.
        mLayerAnimating = false;
        mLayerToRemoveBegin = mLayerToRemoveEnd = 0;
        throw new Exception("Can not find layer " + layer);
    }
    
    /// <summary> * Pop a layer from the stack.
    /// *
    /// * @return </summary>
    public LayerMain PopLayer()
    {
        return PopLayer(true);
    }

    public LayerMain PopLayer(bool animEnable)
    {
        // Pops are not queued: a pop during an animation is refused and returns null.
        if (mLayerAnimating)
            return null;
        if (mLayerStack.Count <= 0)
            return null;

        mLayerAnimating = true;

        LayerMain layer_exit = mLayerStack[mLayerStack.Count - 1];
        // The layer below becomes current before the exit animation; an opaque exiting layer had
        // deactivated it, so it gets a full OnShow, otherwise only OnTranslucentShow.
        if (mLayerStack.Count >= 2)
        {
            LayerMain last_layer = mLayerStack[mLayerStack.Count - 2];
            mCurrentLayer = last_layer;
            if (layer_exit.IsOpaque())
                last_layer.OnShow();
            else
                last_layer.OnTranslucentShow();
            SetBannerHeightInLocal(mBannerHeight);

            last_layer.transform.SetAsLastSibling();
            last_layer.gameObject.SetActive(true);

        }
        else
        {
            mCurrentLayer = null;
        }
        // Keeps the exiting layer drawn above the one now shown while it animates out.
        layer_exit.transform.SetAsLastSibling();

        TextAsset anim_asset = layer_exit.m_ExitAnimation;
        if (anim_asset == null)
        {
            anim_asset = layer_exit.IsDialog() ? m_DialogDefaultExitAnimation : m_LayerDefaultExitAnimation;
        }
        if (anim_asset != null && animEnable)
        {
            // The exiting layer stays in the stack until OnExitAnimationEnd removes it.
            UIAnimation anim = UIAnimationManager.StartAnimation(anim_asset, layer_exit.transform);
            anim.endListener = OnExitAnimationEnd;
            layer_exit.OnExitAnimationStart();
        }
        else
        {
            layer_exit.OnExitAnimationStart();
            OnExitAnimationEnd(null, animEnable);
        }

        return layer_exit;
    }
    
    /// <summary> * Pop layers until the specific layer.
    /// *
    /// * @param layer
    /// * @return </summary>
    public LayerMain PopToLayer(String layer)
    {
        if (mLayerAnimating)
            return null;
        // The current layer is returned as is, with nothing popped.
        if (IsCurrentLayer(layer))
            return mCurrentLayer;

        // 从层栈中移除可能已经出现过的.
        int i;
        // If the name is found below the top, it is taken out and everything from its old index up
        // to the top is marked for removal; if it is not found, i ends at the top index, so only
        // the old top is marked.
        for (i = 0; i < mLayerStack.Count - 1; i ++)
        {
            if (mLayerStack[i].name == layer)
            {
                mLayerStack.RemoveAt(i);
                break;
            }
        }
        // Example: stack [A, B, C, D] and PopToLayer("B") gives [A, C, D] with range 1 to 3; the
        // push gives [A, C, D, B], and after the enter animation RemoveRange(1, 2) leaves [A, B].
        mLayerToRemoveBegin = i;
        mLayerToRemoveEnd = mLayerStack.Count;

        return PushLayer(layer);
    }

    private void LogStack(string info)
    {
        string layers = string.Empty;
        for (int i = 0; i < mLayerStack.Count; i ++)
        {
            layers += mLayerStack[i].name + ", ";
        }
        Debug.Log(info + " | layers=" + layers);
    }

    public void OnEnterAnimationEnd(UIAnimation anim)
    {
        // An opaque layer deactivates every active layer below it; a translucent one only tells
        // the layer right below it.
        if (mCurrentLayer != null) {
            if (mCurrentLayer.IsOpaque()) {
                for (int i = 0; i < mLayerStack.Count - 1; i ++) {
                    if (mLayerStack[i].gameObject.activeSelf) {
                        mLayerStack[i].OnHide();
                        mLayerStack[i].gameObject.SetActive(false);
                    }
                }
            } else if (mLayerStack.Count >= 2) {
                mLayerStack[mLayerStack.Count - 2].OnTranslucentHide();
            }
        }

        if (mCurrentLayer != null) {
            if (mCurrentLayer.IsOpaque()) {
                // Everything below an opaque layer is inactive, so it can sit at order 0 and the
                // next push starts again at 100, which stops orders from growing without limit.
                SetLayerSortingOrder(mCurrentLayer, 0);
            }
            mCurrentLayer.OnEnterAnimationEnd();
        }
        // Runs after the hide loop, so with an opaque new layer the removed layers have already
        // had OnHide and been deactivated.
        if (mLayerToRemoveBegin < mLayerToRemoveEnd) {
            mLayerStack.RemoveRange(mLayerToRemoveBegin, mLayerToRemoveEnd - mLayerToRemoveBegin);
            mLayerToRemoveBegin = mLayerToRemoveEnd = 0;
        }

        // Cleared before the follow-up pop or push, because those would be refused or queued while
        // it is set.
        mLayerAnimating = false;

        // 自动生成的关闭动作在动画结束后执行.
        if (mDisappearingLayers.Count > 0)
        {
            // Only pops when the first queued dialog is on top; queued pushes wait until the
            // dismissal queue is empty.
            if (IsCurrentLayer(mDisappearingLayers[0].name))
            {
                PopLayer(mDisappearingLayersAnimates[0]);
            }
        }
        else
        {
            OnDeferredAddLayer();
        }

    }

    public void OnExitAnimationEnd(UIAnimation anim)
    {
        OnExitAnimationEnd(anim, true);
    }

    public void OnExitAnimationEnd(UIAnimation anim, bool animEnable)
    {
        // The top of the stack is the exiting layer, because no other push or pop can run while
        // its animation is in progress.
        LayerMain layer_exit = mLayerStack[mLayerStack.Count - 1];
        layer_exit.OnHide();
        layer_exit.gameObject.SetActive(false);
        mLayerStack.RemoveAt(mLayerStack.Count - 1);
        for (int i = 0; i < mDisappearingLayers.Count; i ++)
        {
            if (layer_exit == mDisappearingLayers[i])
            {
                mDisappearingLayers.RemoveAt(i);
                mDisappearingLayersAnimates.RemoveAt(i);
                break;
            }
        }

        // 主动释放的view.
        // 释放view后原本的引用会变成空.
        if (layer_exit.m_DestroyOnClose)
        {
            // Removing it from m_Layers keeps GetLayer and DispatchMessage from reaching the
            // destroyed object and lets AddLayer add the same prefab again.
            m_Layers.Remove(layer_exit);
            Destroy(layer_exit.gameObject);
        }

        mLayerAnimating = false;

        // 自动生成的关闭动作在动画结束后执行.
        if (mDisappearingLayers.Count > 0)
        {
            if (IsCurrentLayer(mDisappearingLayers[0].name))
            {
                PopLayer(mDisappearingLayersAnimates[0]);
            }
        }
        else
        {
            OnDeferredAddLayer();
        }
    }

    /// <summary>
    /// Runs one queued push; that push's own end handler runs the next, so the queue drains in
    /// order.
    /// </summary>
    private void OnDeferredAddLayer()
    {
        if (mDeferredAddingLayerNames.Count > 0)
        {
            String layer = mDeferredAddingLayerNames[0];
            mDeferredAddingLayerNames.RemoveAt(0);
            Boolean animate = mDeferredAddingLayerAnimates[0];
            mDeferredAddingLayerAnimates.RemoveAt(0);
            Message msg = mDeferredAddingLayerMessages[0];
            mDeferredAddingLayerMessages.RemoveAt(0);
            PushLayer(layer, animate, msg);
        }
    }
    
    /// <summary> * Dispatch a message to the specific layer.
    /// *
    /// * @param layer
    /// * @param msg </summary>
    public void DispatchMessage(String layer, Message msg)
    {
        // Every layer with that name is tried until one returns true; an unknown name is ignored
        // without error.
        for (int i = 0; i < m_Layers.Count; i ++)
        {
            if (m_Layers[i].name == layer)
            {
                if (m_Layers[i].HandleMessage(msg))
                    break;
            }
        }
    }

    protected void InitLayers()
    {
        for (int i = 0; i < m_Layers.Count; i ++)
        {
            m_Layers[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Instantiates the prefab, strips the 7-character "(Clone)" suffix so the name matches later
    /// lookups, and pushes it with animation; a duplicate name destroys the copy and throws.
    /// </summary>
    public LayerMain AddLayer (GameObject prefab)
    {
        GameObject copy = GameObject.Instantiate(prefab, m_Container) as GameObject;

        if (copy.name.EndsWith("(Clone)")) {
            copy.name = copy.name.Substring(0, copy.name.Length - 7);
        }
        SceneUtil.ResetTransformOnAttachToCanvas(copy, true);
        copy.SetActive(false);

        LayerMain layerMain = copy.GetComponent<LayerMain>();
        foreach (LayerMain layer in m_Layers)
        {
            if (layer.name == layerMain.name)
            {
                Destroy(copy);
                throw new Exception("This Layer " + layerMain.name + " is already added!");
            }
        }
        m_Layers.Add(layerMain);

        PushLayer(layerMain.name);
        return layerMain;
    }

    public void DissmissDialogs()
    {
        Boolean dirty = false;
        // Walks down from the top and collects the run of dialogs, stopping at the first
        // non-dialog.
        for (int i = mLayerStack.Count - 1; i >= 0; i --)
        {
            if (mLayerStack[i].IsDialog())
            {
                if (!mDisappearingLayers.Contains(mLayerStack[i]))
                {
                    mDisappearingLayers.Add(mLayerStack[i]);
                    mDisappearingLayersAnimates.Add(false);
                }
                dirty = true;
            }
            else
            {
                break;
            }
        }
        if (dirty)
        {
            // Pops the top dialog without animation and relies on the exit end handler for the
            // rest; if an animation is running the pop is refused, and that animation's end
            // handler picks up the queue.
            PopLayer(false);
        }
    }

    public LayerMain GetLayer(string layer)
    {
        foreach (LayerMain layerMain in m_Layers)
        {
            if (layerMain.name == layer)
                return layerMain;
        }
        return null;
    }

    public Boolean IsLayerAttached(string layer)
    {
        return GetLayer(layer) != null;
    }

    public bool IsAppPausing()
    {
        return mIsAppPausing;
    }

    protected void OnAppResume(float pauseDuration)
    {
        mIsAppPausing = false;
        foreach (LayerMain layerMain in m_Layers)
        {
            layerMain.OnAppResume(pauseDuration);
        }
    }

    protected void OnAppPause()
    {
        mIsAppPausing = true;
        foreach (LayerMain layerMain in m_Layers)
        {
            layerMain.OnAppPause();
        }
    }

    /// <summary>
    /// Animates only when the height differs from the stored value; push and pop pass the stored
    /// value, so they snap. A layer whose OnBannerChange returns true does its own layout.
    /// </summary>
    protected void SetBannerHeightInLocal(int bannerHeight)
    {
        bool animate = mBannerHeight != bannerHeight;
        mBannerHeight = bannerHeight;
        if (mCurrentLayer == null || !mCurrentLayer.m_BannerLayoutEnable) {
            return;
        }
        if (mCurrentLayer.OnBannerChange(bannerHeight)) {
            // 界面需要的广告栏位置特殊处理, 不执行通用调整.
            return;
        }
        // 调整当前界面的bottom位置
        float oldBannerHeight = ((RectTransform) mCurrentLayer.transform).offsetMin.y;
        if (oldBannerHeight == bannerHeight)
        {
            return;
        }
        if (!animate)
        {
            ((RectTransform) mCurrentLayer.transform).offsetMin = new Vector2(0, bannerHeight);
            mCurrentLayer.OnBannerChange(bannerHeight);
        }
        else
        {
            if (mBannerLayoutAnimation == null) {
                mBannerLayoutAnimation = new BannerLayoutAnimation();
                mBannerLayoutAnimation.interpolator = InterpolatorFactory.Get("ease-out 2");
            }
            mBannerLayoutAnimation.Start(oldBannerHeight, bannerHeight, mCurrentLayer);
        }
    }

    private class BannerLayoutAnimation : TweenAnimation {

        public float mStart;
        public float mEnd;
        public LayerMain mLayer;

        public void Start(float start, float end, LayerMain layer)
        {
            mStart = start;
            mEnd = end;
            mLayer = layer;
            // 0.35 seconds per 100 units of growth: going from 0 to 150 takes 0.525 s, and a
            // shrinking banner gets duration 0.
            duration = Mathf.Max(0, mEnd - mStart) / 100f * 0.35f;
            Start(layer.gameObject);
        }

        protected override void DoTransform(float t, Transform tr)
        {
            float curY = Mathf.Lerp(mStart, mEnd, t);
            ((RectTransform) tr).offsetMin = new Vector2(0, curY);
            // The layer is told the height on every frame, truncated to an int.
            mLayer.OnBannerChange((int) curY);
        }
    }
}
