/*
 * Plays keyframe animations read from JSON, from ResourceManager or from a TextAsset, as a tree of
 * nodes. Each node is bound by name to a transform under its parent node's target. Load runs parse
 * and then Init. After that UIAnimationManager calls Reset and Animate each frame. Animate
 * advances the frame time by dt times fps and samples each track through a UIAnimationFrame. It
 * writes translate, rotate, scale and alpha to the target as offsets from the base pose kept in
 * its UIAnimationInitState. Past the end time it fires the end listeners and starts any chained
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Globalization;

/**
 * 
 * 基于关键帧的动画
 * 
 * 坐标轴方向： 左正右负，上正下负
 * 
 * 属性： fps                 : number      动画帧每秒(frame per second)
 * 		 startDelay          : number      动画起始延迟
 * 		 endTime		     : number      动画终止时间
 * 		 translate_frames    : array       模糊位移帧
 * 		 rotate_frames       : array       模糊旋转帧
 * 		 scale_frames        : array       模糊缩放帧
 * 		 scale_xy_frames     : array       模糊缩放帧
 * 		 alpha_frames        : array       模糊透明度帧
 * 		 translate_interpolator : string      位移插值器类型 （参考插值器枚举InterpolatorFactory.INTERPOLATORS）
 * 		 rotate_interpolator : string      旋转插值器类型
 * 		 scale_interpolator  : string      缩放插值器类型
 * 		 alpha_interpolator  : string      透明度插值器类型
 *       children            : [animation] 子动画
 * 
 */ 
public class KeyFrameAnimation : UIAnimation {    
	
	/// <summary>
	/// Set during Load and cleared afterwards. If parsing throws, it still holds the text or path
	/// being parsed.
	/// </summary>
	public static string sParsingText; // 正在被解析的动画文本（调试用，运行时输出异常字符正在解析的动画文本）
	    
	protected Image image;
	protected CanvasGroup canvasGroup;
	protected UIAnimationInitState initState;
	
	private float fps;
	private float startDelay;
	/// <summary>
	/// Counted in frames. Zero or less means Animate never reports the end.
	/// </summary>
	private int endTime;
	private bool restore_on_end;
	
	private float[] translate_frames;
	private float[] rotate_frames;
	private float[] scale_frames;
	private float[] scale_xy_frames;
	private float[] alpha_frames;

	private KeyFrameAnimation[] children;
	
   	public TextAsset nextAnimation { get; set; } // 连动动画文件
    public string animationName { get; set; } // 动画名称（仅做约定说明用，动画程序不依赖）
    public float frameTime { get; set;} // 当前时间
	
	/// <summary>
	/// NaN means no pivot was given. UIAnimationInitState computes an offset center only for values
	/// that are set.
	/// </summary>
	private float scale_px = float.NaN;
	private float scale_py = float.NaN;
	private float rotate_px = float.NaN;
	private float rotate_py = float.NaN;
	
	private UIAnimationFrame translateFrame;
	private UIAnimationFrame rotateFrame;
	private UIAnimationFrame scaleFrame;
	private UIAnimationFrame scaleXYFrame;
	private UIAnimationFrame alphaFrame;
	
	private Interpolator translateInterpolator;
	private Interpolator rotateInterpolator;
	private Interpolator scaleInterpolator;
	private Interpolator scaleXYInterpolator;
	private Interpolator alphaInterpolator;
	
	private string resPath;
	
	/// <summary>
	/// The root's end time is passed to Init as the time limit of the whole tree. Only this
	/// overload records resPath.
	/// </summary>
	public static KeyFrameAnimation Load(string path, Transform root) {
		KeyFrameAnimation ani = new KeyFrameAnimation();
		sParsingText = "file: " + path;
		ani.parse(ResourceManager.LoadAnim(path), null);
		ani.resPath = path;
		ani.Init(DEFAULT_FPS, root, ani.endTime);
		sParsingText = null;
		return ani;
	}
	
	public static KeyFrameAnimation Load(TextAsset ta, Transform root) {
		KeyFrameAnimation ani = new KeyFrameAnimation();
		sParsingText = ta.text;
		ani.parse(JSON.Parse(ta.text), null);
		ani.Init(DEFAULT_FPS, root, ani.endTime);
		sParsingText = null;
		return ani;
	}
	
	/// <summary>
	/// A key absent from root is looked up on first_sibling when one is given.
	/// </summary>
	private JSONNode get(string key,JSONNode root,JSONNode first_sibling) {
		JSONNode value = root[key];
		if (value == null && first_sibling != null) {
			value = first_sibling[key];
		}
		return value;
	}
	
	private static readonly char[] TIME_SPLITOR = new char[]{'-'};
	
	/// <summary>
	/// A node whose "spawn" is nonzero takes any missing key from the first entry of its parent's
	/// children array; otherwise first_sibling is dropped. Example: in children [A, B{spawn:1}], B
	/// has no fps of its own and gets A's fps.
	/// </summary>
	private void parse(JSONNode root,JSONNode first_sibling) {
		int spawn = root ["spawn"].AsInt;
		if (spawn == 0) {
			first_sibling = null;
		}
		animationName = get ("anim_name", root, first_sibling);
		name          = get("name", root, first_sibling); // 目标名称
		fps = get ("fps", root, first_sibling).AsFloat;
		startDelay    = get("start_delay", root,first_sibling).AsFloat;
		// Goes through parseFloat, so "2-6" gives 2 × 24 + 6 = 54 frames.
		endTime       = (int)parseFloat(get ("end_time", root, first_sibling));
		restore_on_end  = get ("restore_on_end", root, first_sibling).AsBool;
		frameTime     = Random.Range(0f,get("random_time", root, first_sibling).AsFloat);
		
		// The pivots are overwritten only when the key is present, so an absent key keeps NaN.
		if (get("rotate_px", root, first_sibling) != null) {
			rotate_px = get("rotate_px", root,first_sibling).AsFloat;
		}
		if (get("rotate_py", root, first_sibling) != null) {
			rotate_py = get("rotate_py", root,first_sibling).AsFloat;
		}
		if (get("scale_px", root, first_sibling) != null) {
			scale_px = get("scale_px", root,first_sibling).AsFloat;
		}
		if (get("scale_py", root, first_sibling) != null) {
			scale_py = get("scale_py", root,first_sibling).AsFloat;
		}
		string sNextAnim = get ("next_anim", root, first_sibling);
		if (sNextAnim != null && sNextAnim.Length > 0) {
			// The chained animation is loaded under "Animation/" and started on this node's target
			// when this node ends.
			nextAnimation = ResourceManager.LoadResource("Animation/" + sNextAnim, true) as TextAsset;
		}
		
		// An absent or empty array gives null, and Init then builds no track for it.
		translate_frames = parseFloatArray(get("translate_frames", root,first_sibling).AsArray);		
		rotate_frames    = parseFloatArray(get("rotate_frames", root,first_sibling).AsArray);
		scale_frames     = parseFloatArray(get("scale_frames", root,first_sibling).AsArray);
		scale_xy_frames     = parseFloatArray(get("scale_xy_frames", root,first_sibling).AsArray);
		alpha_frames     = parseFloatArray(get("alpha_frames", root,first_sibling).AsArray);	
		
		translateInterpolator = InterpolatorFactory.Get(get("translate_interpolator", root,first_sibling));
		rotateInterpolator    = InterpolatorFactory.Get(get("rotate_interpolator", root,first_sibling));
		scaleInterpolator     = InterpolatorFactory.Get(get("scale_interpolator", root,first_sibling));
		scaleXYInterpolator     = InterpolatorFactory.Get(get("scale_xy_interpolator", root,first_sibling));
		alphaInterpolator     = InterpolatorFactory.Get(get("alpha_interpolator", root,first_sibling));
		
		JSONArray childNodes = get("children", root,first_sibling).AsArray;
		if (childNodes.Count > 0) {
			children = new KeyFrameAnimation[childNodes.Count];
			first_sibling = null;
			// The first child is parsed with no sibling. Every later child gets childNodes[0] as
			// its fallback, which it uses only if its own spawn is set.
			for (int i = 0; i < childNodes.Count; i++) {
				children[i] = new KeyFrameAnimation();
				children[i].parse(childNodes[i], first_sibling);
				first_sibling = childNodes [0];
			}
		}
	} 
	
	/// <summary>
	/// A '-' after the first character splits seconds and frames; a leading '-' is just a negative
	/// number. A trailing '%' divides by 100, so "50%" gives 0.5. Empty or null gives 0; other bad
	/// text throws from float.Parse. The decimal point is '.' whatever the device's locale.
	/// </summary>
	private float parseFloat(string str) {
		if (string.IsNullOrEmpty(str)) {
			return 0f;
		}
		str = str.Trim();
		if (str.IndexOf("-") > 0) {
			string[] column = str.Split(TIME_SPLITOR);			
			// Example: "1-12" gives 1 × 24 + 12 = 36 frames. Only the first two pieces of the
			// split are used.
			return (float.Parse(column[0], CultureInfo.InvariantCulture)) * DEFAULT_FPS + float.Parse(column[1], CultureInfo.InvariantCulture);
		}
		if (str.EndsWith("%")) {
			return float.Parse(str.Substring(0,str.Length-1), CultureInfo.InvariantCulture) * 0.01f;
		}
		return float.Parse(str, CultureInfo.InvariantCulture);
	}
	
	/// <summary>
	/// Each entry goes through parseFloat, so a value can be a number or text such as "50%" or
	/// "1-12".
	/// </summary>
	private float[] parseFloatArray(JSONArray array){
		if (array.Count > 0) {
			float[] values = new float[array.Count];
			for (int i = 0;i < array.Count;i++) {
				values [i] = parseFloat(array[i]);
			}
			return values;
		}
		return null;
	}
	
	/// <summary>
	/// The node's own fps is used when it is positive; otherwise it inherits fps (DEFAULT_FPS for
	/// the root, the parent's fps for children). endTime is always replaced by timeLimit, so a
	/// child's own end_time has no effect. The track widths are 3 for translate (time, x, y), 2 for
	/// rotate, scale and alpha (time, value) and 3 for scale_xy (time, sx, sy).
	/// </summary>
	private void Init(float fps, Transform parent, int timeLimit) {
		if (this.fps <= 0f) {
			this.fps = fps;
		}
		this.endTime = timeLimit;
		if (translate_frames != null && translate_frames.Length > 0) {
			translateFrame = new UIAnimationFrame();
			translateFrame.Init("translate", 3, translate_frames, timeLimit, translateInterpolator);
		} else {
			translate_frames = null;	
		}
		
		if (rotate_frames != null && rotate_frames.Length > 0) {
			rotateFrame = new UIAnimationFrame();
			rotateFrame.Init("rotate", 2, rotate_frames, timeLimit, rotateInterpolator);
		} else {
			rotate_frames = null;
		}
		
		if (scale_frames != null && scale_frames.Length > 0) {
			scaleFrame = new UIAnimationFrame();
			scaleFrame.Init("scale", 2, scale_frames, timeLimit, scaleInterpolator);
		} else {
			scale_frames = null;
		}
		
		if (scale_xy_frames != null && scale_xy_frames.Length > 0) {
			scaleXYFrame = new UIAnimationFrame();
			scaleXYFrame.Init("scale", 3, scale_xy_frames, timeLimit, scaleXYInterpolator);
		} else {
			scale_xy_frames = null;
		}
		
		if (alpha_frames != null && alpha_frames.Length > 0) {
			alphaFrame = new UIAnimationFrame();
			alphaFrame.Init("alpha", 2, alpha_frames, timeLimit, alphaInterpolator);
		} else {
			alpha_frames = null;
		}
		
		// The name is resolved with Transform.Find relative to parent. An empty name animates
		// parent itself. Under a parent that was not found, a named child has no target either.
		if (name != null && name.Length > 0) {
			tr = parent != null ? parent.Find(name) : null;
		} else {
			tr = parent;
		}
		
		if (tr != null) {
			go = tr.gameObject;
			// An Image is faded directly only when the object has no children. Otherwise a
			// CanvasGroup is used, added if needed, so the fade covers the whole subtree.
			if (alphaFrame != null) {
				image = go.GetComponent<Image>();
				if (tr.childCount > 0 || image == null) {
					canvasGroup = go.GetComponent<CanvasGroup>();
					if (canvasGroup == null) {
						canvasGroup = go.AddComponent<CanvasGroup>();
					}
					image = null;
				}
			}
			// The state is shared by every keyframe animation on the object. Only the first one to
			// run captures the base pose, so later ones animate relative to that same base and not
			// to the current pose.
			initState = go.GetComponent<UIAnimationInitState>();
			if (initState == null) {
				initState = go.AddComponent<UIAnimationInitState>();
				initState.Init(rotate_px,rotate_py,scale_px,scale_py,false);
			}
			// UIAnimationManager.IsAnimating reads this flag until the end check below clears it.
			initState.animating = true;
			uiAnimationListener = go.GetComponent<UIAnimationListener>();
			if (uiAnimationListener != null) {
				uiAnimationListener.OnAnimationStart(this);
			}
			if (!go.activeSelf) {
				go.SetActive(true);
			}		
		}
		if (children != null && children.Length > 0) {
			for (int i=0;i<children.Length;i++) {
				// Children resolve their names under this node's target and inherit its fps.
				children[i].Init(this.fps, tr, timeLimit);	
			}
		} else {
			children = null;
		}
	}
	
	/// <summary>
	/// Returning true tells UIAnimationManager to drop the animation. That happens when there is no
	/// target or after the end time.
	/// </summary>
	public override bool Animate(float dt){
		if (initState == null) {
			return true;
		}
		if (go == null) {
			return true;
		}
		// dirty is set by a layout change or by an earlier end without restore_on_end. The
		// re-capture reads position and pivot centers again but keeps the base scale, rotation and
		// alpha.
		if (initState.dirty) {
			initState.Init(rotate_px,rotate_py,scale_px,scale_py, true);
			initState.dirty = false;
		}
		initState.isClickAnimation = isClickAnimation;
		// frameTime counts frames: at 24 fps, a dt of 0.05 s adds 1.2.
		this.frameTime += dt * fps;
		float[] result;
		float 	newX = initState.x0, 
				newY = initState.y0,
				newR = initState.r0;
		if (translateFrame != null) {
			result = translateFrame.Interpolate(frameTime);
			newX += result[0]; 
			newY += result[1];
		}
		if (rotateFrame != null) {
			result = rotateFrame.Interpolate(frameTime);
			Vector3 rot = tr.localEulerAngles;
			// newR keeps the full angle for the scale-pivot correction below.
			rot.z = newR = result[0] + initState.r0;
			tr.localEulerAngles = rot;
			// This keeps a pivot other than the transform's own still. Example: rotateCenter
			// (10,0) at 90° with base scale 1 and angle 0 gives an offset of (10,-10). The point
			// (10,0) rotates to (0,10), and adding the offset brings it back to (10,0). The base
			// scale and base angle then turn the offset into parent space.
			if (initState.offsetRotate) {
				float offsetX = initState.rotateCenter.x;
				float offsetY = initState.rotateCenter.y;
				Rotate(result[0], ref offsetX, ref offsetY,true); // 相对touch点旋转 -> 转动
				Scale(initState.sx0, initState.sy0,ref offsetX, ref offsetY, false); // 相对新position点缩放 -> 复位
				Rotate(initState.r0, ref offsetX, ref offsetY, false); // 相对新position点旋转 -> 本来转动
				
				newX += offsetX;
				newY += offsetY;
			}	
		}
		if (scaleFrame != null) {
			result = scaleFrame.Interpolate(frameTime);
			Vector3 scl = tr.localScale;
			scl.x = initState.sx0 * result[0];
			scl.y = initState.sy0 * result[0];
			tr.localScale = scl;
			// Scaling about a point moves the position by center × (1 − s). Example: center x 20
			// at scale 2 gives -20, and 20 × 2 − 20 keeps the point at 20.
			if (initState.offsetScale) {		
				float offsetX = initState.scaleCenter.x;
				float offsetY = initState.scaleCenter.y;
				Scale(result[0], result[0],ref offsetX, ref offsetY, true); // 相对touch点缩放 -> 缩放
				Scale(initState.sx0, initState.sy0,ref offsetX, ref offsetY, false); // 相对新position点缩放 -> 复位
				Rotate(newR, ref offsetX, ref offsetY, false); // 相对新position点旋转 -> 本来转动
				
				newX += offsetX;
				newY += offsetY;
			}	
		}	
		// This writes localScale after the uniform scale track, so it wins when both are present.
		// Both position offsets are still added.
		if (scaleXYFrame != null) {
			result = scaleXYFrame.Interpolate(frameTime);
			Vector3 scl = tr.localScale;
			scl.x = initState.sx0 * result[0];
			scl.y = initState.sy0 * result[1];
			tr.localScale = scl;
			if (initState.offsetScale) {		
				float offsetX = initState.scaleCenter.x;
				float offsetY = initState.scaleCenter.y;
				Scale(result[0], result[1],ref offsetX, ref offsetY, true); // 相对touch点缩放 -> 缩放
				Scale(initState.sx0, initState.sy0,ref offsetX, ref offsetY, false); // 相对新position点缩放 -> 复位
				Rotate(newR, ref offsetX, ref offsetY, false); // 相对新position点旋转 -> 本来转动
				
				newX += offsetX;
				newY += offsetY;
			}	
		}	
		
		tr.localPosition = new Vector3(newX,newY,0f);
		
		if (alphaFrame != null) {
			result = alphaFrame.Interpolate(frameTime);
			if (image != null) {
				var color = image.color;
				// The track value multiplies the captured base alpha, so 0.5 halves the starting
				// opacity.
				color.a = initState.a0 * result[0];
				image.color = color;
			} else if (canvasGroup != null) {
			    canvasGroup.alpha = initState.a0 * result[0];
			}
		}
		
		if (children != null) {
			for (int i=0;i<children.Length;i++) {
				// Children's return values are ignored. This node's end check, with the shared end
				// time, decides when the tree is dropped.
				children[i].Animate(dt);
			}
		}
		if (animationListenr != null) {
			animationListenr.Invoke(this);
		}
		if (uiAnimationListener != null) {
			uiAnimationListener.OnAnimation(this);
		}
		
		if (endTime > 0 && endTime < frameTime) {
			initState.animating = false;
			// Without restore_on_end, the next run on this object re-captures its position,
			// starting from where this one stopped.
			initState.dirty = !restore_on_end;
			if (endListener != null) {
				endListener.Invoke(this);
			}
			if (uiAnimationListener != null) {
				uiAnimationListener.OnAnimationEnd(this);
			}
			if (nextAnimation != null) {
				UIAnimationManager.StartAnimation(nextAnimation,tr);
			}
			return true;
		}
		return false;
	}

	public string GetResPath(){
		return resPath;
	}
	
	/// <summary>
	/// startDelay is subtracted from a frame count, so it is also in frames. During the delay the
	/// time is negative, and UIAnimationFrame holds the first keyframe.
	/// </summary>
	public override void Reset() {
		frameTime = -startDelay;
		if (children != null) {
			for (int i=0;i<children.Length;i++) {
				children[i].Reset();
			}
		}
	}
}
