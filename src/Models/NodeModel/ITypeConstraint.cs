using System;

namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes some constraint a type must match.
	/// </summary>
	public interface ITypeConstraint
	{
		/// <summary>
		/// Determines whether the given type is allowed by this constraint.
		/// </summary>
		/// <param name="parentType">The type to test against this constraint.</param>
		/// <returns>True when it is allowed; otherwise False.</returns>
		bool Allows(Type parentType);
	}

	/// <summary>
	/// A constraint on the types of node a node may be placed under.
	/// </summary>
	public interface IParentTypeConstraint : ITypeConstraint { }

	/// <summary>
	/// A constraint on the types of node a node may hold as children.
	/// </summary>
	public interface IChildTypeConstraint : ITypeConstraint { }
}
