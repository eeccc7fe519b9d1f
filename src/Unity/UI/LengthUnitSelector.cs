/*
 * Fills the required Dropdown with the abbreviated names of the configured units and turns a
 * selected index back into its LengthUnit, which it raises through onSelectUnit. Select goes the
 * other way: it sets the dropdown index of a unit, and the dropdown reports that change through
 * its onValueChanged listener.
 */
using System.Collections.Generic;
using System.Linq;
using Valvalix.Models.Physical;
using Valvalix.Unity.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Valvalix.Unity.UI {

	[RequireComponent(typeof(Dropdown))]
	public class LengthUnitSelector : MonoBehaviour {
		[SerializeField] private Dropdown m_Dropdown = default;
		[SerializeField] private List<LengthUnit> m_Options = new List<LengthUnit>() {
			LengthUnit.Micrometers,
			LengthUnit.Millimeters,
			LengthUnit.Centimeters,
			LengthUnit.Inches,
			LengthUnit.Feet
		};

		/// <summary>
		/// Labels are built in the same order as m_Options, so dropdown index i always names
		/// m_Options[i].
		/// </summary>
		private List<string> m_OptionLabels = new List<string>();
		[SerializeField]
		private UnityEvent<LengthUnit> m_OnSelectUnit = new UnityEvent<LengthUnit>();

		private bool m_IsInvoking;

		public UnityEvent<LengthUnit> onSelectUnit => m_OnSelectUnit;

		public LengthUnit GetOption(int index) => m_Options[index];

		private void OnValidate() => Setup();

		private void Awake() => Setup();

		/// <summary>
		/// Runs from both OnValidate and Awake, re-fetching the Dropdown and rebuilding every
		/// option from m_Options.
		/// </summary>
		private void Setup() {
			m_Dropdown = GetComponent<Dropdown>();

			m_OptionLabels.Clear();
			m_OptionLabels.AddRange(m_Options.Select(u => u.ToAbbreviatedString()));

			m_Dropdown.ClearOptions();
			m_Dropdown.AddOptions(m_OptionLabels);
			// Setup runs again on every validation; the listener is kept to one.
			m_Dropdown.onValueChanged.RemoveListener(OnSelect);
			m_Dropdown.onValueChanged.AddListener(OnSelect);
		}

		public void Select(LengthUnit unit) {
			// Setting Dropdown.value raises onValueChanged when the index changes, and that
			// reaches OnSelect.
			m_Dropdown.value = m_Options.IndexOf(unit);
		}

		private void OnSelect(int i) => m_OnSelectUnit.InvokeProtected(GetOption(i), ref m_IsInvoking);
	}
}
