/*
 * Movement posture modes; the player manager's Type property reports Default or Crouch.
 */
namespace ElleLia.VF.Movement.Data
{
    public enum MoveType
    {
        Default,
        Crouch
    }
}
