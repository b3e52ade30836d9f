/*
 * Samples one keyframe track. frames is a flat array of groups of component numbers: a frame time
 * first, then the values. Interpolate finds the two keys around the time and blends them with the
 * eased segment percent.
 */
using UnityEngine;

public class UIAnimationFrame {
	
	/// <summary>
	/// One buffer shared by every instance and overwritten on each call, so callers must read the
	/// values before the next Interpolate.
	/// </summary>
	private static float[] sResult = new float[3];
	
	private string type;
	private int component;
	private float[] frames;
	private float wrapFrame;
	private float lastFrame;
	private Interpolator interpolator;

	public UIAnimationFrame() {
	}
	public void Init(string type, int component, float[] frames, int timeLimit, Interpolator interpolator) {
		this.type = type;
		this.component = component;
		this.frames = frames;
		this.interpolator = interpolator;
		wrapFrame = lastFrame = 0f;
		if (frames != null && component > 1) {
			// lastFrame is the latest key time. wrapFrame ends as the time of the last group, so a
			// last group timed before lastFrame marks where looping restarts.
			for (int i=0;i<frames.Length;i+=component) {
				wrapFrame = frames[i];
				lastFrame = Mathf.Max(lastFrame,frames[i]);
			}
		}
	}
	
	public float[] Interpolate(float time) {
		if (this.frames == null || component == 0) {
			return null;
		}
		// Negative times during a start delay are held at the first key.
		time = Mathf.Max(time, 0f);
		
		// wrapFrame < 0: 播放一次
		// wrapFrame = 0: 反复播放
		// wrapFrame > 0: 循环播放到指定位置	
		sResult[2] = time > lastFrame ? wrapFrame : 0f; 
		if (wrapFrame >= 0 && wrapFrame < lastFrame) {
			// Example: wrapFrame 5, lastFrame 20 and time 27 give (22 % 15) + 5 = 12.
			time = ((time - wrapFrame) % (lastFrame - wrapFrame)) + wrapFrame;
		} else {
			time = Mathf.Min(time, lastFrame);
		}

		float [] frames = this.frames;
		int count = frames.Length / component;
		int nextFrame = 1;
		// Finds the first key later than time. If there is none, the search runs to the last key.
		for (;nextFrame < count;nextFrame++) {
			if (frames[nextFrame * component] > time) {
				break;
			}
		}
			
		nextFrame = Mathf.Min(nextFrame,count-1);
		int prevFrame = Mathf.Max(nextFrame-1,0) * component;
		nextFrame = nextFrame * component;
	
		// Keys with equal times give 0, so the earlier key's values are used.
		var percent = frames[nextFrame]>frames[prevFrame] 
		              ? (time - frames[prevFrame]) / (frames[nextFrame] - frames[prevFrame])
				      : 0f;
		percent = Mathf.Max(percent, 0f);
		percent = Mathf.Min(percent, 1f);
		if (interpolator != null) {
			percent = interpolator.Interpolate(percent);
		}
		for (int i=1;i<component;i++) {
			float f0 = frames [prevFrame + i];
			float f1 = frames [nextFrame + i];
			// Example: values 10 and 30 at 25 percent give 15.
			sResult[i-1] = (f1 - f0) * percent + f0;
		}
		
		return sResult;
	}
	
	public void Print() {
		string str = type + " ";
		if (frames.Length > 0) {
			str += "frames: [";
			for (int i=0;i<frames.Length;i++) {
				if (i > 0) {
					str += ", ";
				}
				str += frames[i];
			}
			str += "]";
		}
		Debug.Log(str);
	}
}
