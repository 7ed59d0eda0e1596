/*
 * Fixes the install step for movement installers: Install only calls BindMovement, where each
 * concrete installer creates its own movement manager. An ObjectInstaller and a
 * StatisticsObjectInstaller are required on the same object.
 */
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Statistics.Logic;
using UnityEngine;

namespace ElleLia.VF.Movement.Logic
{
    // Ensures object installers are added alongside this one
    [RequireComponent(typeof(ObjectInstaller))]
    [RequireComponent(typeof(StatisticsObjectInstaller))]
    public abstract class MovementObjectInstaller : ObjectContainerInstaller
    {
        protected abstract void BindMovement();
        public override void Install()
        {
            BindMovement();
        }
    }
}
