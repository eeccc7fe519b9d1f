/*
 * Holds a float amount with its CurrentUnit, and its constructors take the two arguments in either
 * order. ToString prints the amount, a space and the unit's enum name.
 */
namespace Valvalix.Models.Physical
{
    [System.Serializable]
    public struct Current
    {
        public CurrentUnit unit;
        public float units;

        public Current(float units, CurrentUnit unit)
        {
            this.unit = unit;
            this.units = units;
        }

        public Current(CurrentUnit unit, float units) : this(units, unit) { }

        public override string ToString() => $"{units} {unit}";
    }
}
