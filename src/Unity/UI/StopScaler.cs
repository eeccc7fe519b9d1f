/*
 * Sets a CanvasScaler's scale factor every frame, in edit mode too, from a list of screen-size
 * thresholds. When a master StopScaler is set, both the measurement and the resulting factor come
 * from the master instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace Valvalix.Unity.UI
{

[Serializable]
public class ScaleStop
{
	public int threshold;
	public float scale = 1;
}

[ExecuteInEditMode]
[RequireComponent(typeof(CanvasScaler))]
public class StopScaler : UIBehaviour
{
	[ReadOnly]
	[SerializeField]
	private CanvasScaler m_CanvasScaler;
	[SerializeField]
	private StopScaler m_Master;

	[SerializeField]
	private StopScalingAxis m_Axis;
	[Indent]
	[SerializeField]
	[LabelText("Horizontal ... Vertical")]
	private float m_Mix;
	[SerializeField]
	private List<ScaleStop> m_Stops = new List<ScaleStop> {new ScaleStop()};

	private float scalingAxis => GetScalingAxis();
	private float scaleFactor => GetScaleFactor();

	protected override void Awake()
	{
		// This needs to be first
		base.Awake();

		m_CanvasScaler = GetComponent<CanvasScaler>();
	}

	public float GetScalingAxis()
	{
		if (m_Master != null)
		{
			return m_Master.GetScalingAxis();
		}

		var size = ScreenUtility.GetRealScreenSize();
		var width = size.x;
		var height = size.y;

		switch (m_Axis)
		{
			case StopScalingAxis.Min:
				return Mathf.Min(width, height);
			case StopScalingAxis.Max:
				return Mathf.Max(width, height);
			case StopScalingAxis.Mix:
				// An m_Mix of 0 gives the width and 1 gives the height; 1920 by 1080 at 0.5 gives
				// 1500.
				return Mathf.Lerp(width, height, m_Mix);
			case StopScalingAxis.X:
				return width;
			case StopScalingAxis.Y:
				return height;
			default:
				throw new ArgumentException("Unknown stop scaling axis.");
		}
	}

	public float GetScaleFactor()
	{
		if (m_Master != null)
		{
			return m_Master.GetScaleFactor();
		}

		var width = GetScalingAxis();
		var scale = m_CanvasScaler.scaleFactor;

		// Stops are checked in list order, and the last one whose threshold the measured size
		// reaches wins. With stops 0→1, 1080→1.5 and 2160→2, a size of 1440 gives 1.5. If no stop
		// matches, the scaler's current factor is kept.
		for (var stopIndex = 0; stopIndex < m_Stops.Count; stopIndex++)
		{
			var stop = m_Stops[stopIndex];
			if (width >= stop.threshold)
			{
				scale = stop.scale;
			}
		}

		return scale;
	}

	public void ApplyScaling()
	{
		m_CanvasScaler.scaleFactor = GetScaleFactor();
	}

	private void Update()
	{
		ApplyScaling();
	}
}

}
