/*
 * Movement speed modes; the player manager's Speed property reports one.
 */
namespace ElleLia.VF.Movement.Data
{
    public enum MoveSpeed
    {
        Default,
        Walk,
        Run,
        Sprint
    }
}
