/*
 * Finds a Slider on this object or its children and re-raises each value change multiplied by
 * m_Scale, both as a float and as the nearest integer.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Valvalix.Unity.UI
{

public class ScaledSlider : MonoBehaviour
{
	[SerializeField]
	private Slider m_Slider;
	[SerializeField]
	private float m_Scale = 1;

	[Space]
	[SerializeField]
	private UnityEvent<float> m_OnScaledValueChanged = new UnityEvent<float>();

	[Space]
	[SerializeField]
	private UnityEvent<int> m_OnScaledValueChangedInt = new UnityEvent<int>();
	public UnityEvent<float> onScaledValueChanged => m_OnScaledValueChanged;
	public UnityEvent<int> onScaledValueChangedInt => m_OnScaledValueChangedInt;

	public float scaledValue => m_Slider.value * m_Scale;

	private void OnValidate()
	{
		GetSlider();
	}

	private void GetSlider()
	{
		m_Slider = GetComponentInChildren<Slider>();
	}

	private void Awake()
	{
		GetSlider();

		// With m_Scale 100, a slider value of 0.374 raises 37.4 and 37.
		m_Slider.onValueChanged.AddListener(value =>
		{
			value *= m_Scale;
			m_OnScaledValueChanged.Invoke(value);
			m_OnScaledValueChangedInt.Invoke(Mathf.RoundToInt(value));
		});
	}
}

}
