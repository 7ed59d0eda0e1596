namespace ElleLia.Core.Save.Logic
{
    /// <summary>Where a savable element writes its values, one a slot.</summary>
    public interface ISaveRegisterController
    {
        void SetValue<T>(int p_slot, T p_value);
    }

    /// <summary>Where a savable element reads back the values it wrote.</summary>
    public interface ILoadRegisterController
    {
        T GetValue<T>(int p_slot);
    }
}
