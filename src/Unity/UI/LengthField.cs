/*
 * Stores a length as a number plus a LengthUnit and announces it through three UnityEvents: length
 * alone, unit alone, and both together. The events fire for the serialized values on OnValidate
 * and Start, and again whenever SetLength, SetUnit or Parse changes a value. Parse reads text
 * through one static parser shared by every instance. Each invocation passes the shared
 * m_IsInvoking flag by reference to InvokeProtected.
 */
using Valvalix.Models.Physical;
using Valvalix.Models.Text;
using Valvalix.Unity.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Valvalix.Unity.UI {
	public class LengthField : MonoBehaviour {
		[SerializeField] private double m_Units = 1;
		[SerializeField] private LengthUnit m_Unit = LengthUnit.Centimeters;
		[Space, SerializeField] private UnityEvent<double> m_OnSetLength = new UnityEvent<double>();
		[Space, SerializeField] private UnityEvent<LengthUnit> m_OnSetUnit = new UnityEvent<LengthUnit>();
		[Space, SerializeField] private UnityEvent<double, LengthUnit> m_OnSetProperties = new UnityEvent<double, LengthUnit>();

		private static LengthParser s_Parser = new LengthParser(new LengthUnitParser(), LengthUnit.Centimeters);
		private bool m_IsInvoking;

		public double units => m_Units;
		public LengthUnit unit => m_Unit;
		/// <summary>
		/// Casts the result of GetLengthInMeters(1, m_Units) for the current unit to float.
		/// </summary>
		public float sceneUnits => (float)m_Unit.GetLengthInMeters(1, m_Units);

		public UnityEvent<double> onSetLength => m_OnSetLength;
		public UnityEvent<LengthUnit> onSetUnit => m_OnSetUnit;
		public UnityEvent<double, LengthUnit> onSetProperties => m_OnSetProperties;

		private void OnValidate() {
			m_OnSetLength.InvokeProtected(m_Units, ref m_IsInvoking);
			m_OnSetUnit.InvokeProtected(m_Unit, ref m_IsInvoking);
			m_OnSetProperties.InvokeProtected(m_Units, m_Unit, ref m_IsInvoking);
		}

		private void Start() {
			m_OnSetLength.InvokeProtected(m_Units, ref m_IsInvoking);
			m_OnSetUnit.InvokeProtected(m_Unit, ref m_IsInvoking);
			m_OnSetProperties.InvokeProtected(m_Units, m_Unit, ref m_IsInvoking);
		}

		public void SetLength(float length) {
			// The float argument is compared with the stored double, so an equal value fires no
			// events.
			if (length != m_Units) {
				m_Units = length;
				m_OnSetLength.InvokeProtected(m_Units, ref m_IsInvoking);
				m_OnSetProperties.InvokeProtected(m_Units, m_Unit, ref m_IsInvoking);
			}
		}

		public void SetUnit(LengthUnit unit) {
			if (unit != m_Unit) {
				m_Unit = unit;
				m_OnSetUnit.InvokeProtected(m_Unit, ref m_IsInvoking);
				m_OnSetProperties.InvokeProtected(m_Units, m_Unit, ref m_IsInvoking);
			}
		}

		public void Parse(string text) {
			var success = s_Parser.TryParse(text, out var n, out var d, out var u, out var o);
			if (success.any) {
				// A missing fraction counts as a denominator of 1 and missing units as a numerator
				// of 1, so text such as "3/4 in" gives 0.75 and a bare unit gives 1. The quotient
				// is narrowed to float before it is stored.
				d = success.fraction ? d : 1;
				n = success.units ? (float)n : 1;
				m_Units = (float)(n / d);
				// Unlike SetLength, Parse fires the length event even when the value has not
				// changed.
				m_OnSetLength.InvokeProtected(m_Units, ref m_IsInvoking);

				// Without a parsed unit, the current unit is kept and the unit event is not
				// raised.
				if (success.unit) {
					m_Unit = u;
					m_OnSetUnit.InvokeProtected(m_Unit, ref m_IsInvoking);
				}

				m_OnSetProperties.InvokeProtected(m_Units, m_Unit, ref m_IsInvoking);
			}
		}
	}
}
