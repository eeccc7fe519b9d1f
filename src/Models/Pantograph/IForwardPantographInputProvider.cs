using Valvalix.Models.Physical;

namespace Valvalix.Models.Pantograph
{
	/// <summary>
	/// Describes an object that provides forward pantograph kinematics inputs: the link lengths and active joint's angles.
	/// </summary>
	public interface IForwardPantographInputProvider
	{
		/// <summary>
		/// Gets the distance between the two active joints.
		/// </summary>
		Length activeJointDistance { get; }

		/// <summary>
		/// Gets the distance from the first active joint to the end effector.
		/// </summary>
		Length activeLink1Length { get; }

		/// <summary>
		/// Gets the distance from the second active joint to the end effector.
		/// </summary>
		Length activeLink2Length { get; }

		/// <summary>
		/// Gets the distance from the first passive joint to the end effector.
		/// </summary>
		Length passiveLink1Length { get; }

		/// <summary>
		/// Gets the distance from the second passive joint to the end effector.
		/// </summary>
		Length passiveLink2Length { get; }

		/// <summary>
		/// Gets the angle of the first active joint.
		/// </summary>
		Angle activeJoint1Angle { get; }

		/// <summary>
		/// Gets the angle of the second active joint.
		/// </summary>
		Angle activeJoint2Angle { get; }
	}
}
