using System.Collections.Generic;
using System.Text.Json;
using ElleLia.Core.Save.Logic;

namespace ElleLia.VF.Save.Data
{
    /// <summary>One element's saved values as JSON, by slot.</summary>
    public class SaveRegister : Dictionary<int, JsonElement>, ISaveRegisterController, ILoadRegisterController
    {
        /// <summary>Vector3 and the like: public fields, no computed properties.</summary>
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true };

        public void SetValue<T>(int p_slot, T p_value) => this[p_slot] = JsonSerializer.SerializeToElement(p_value, Options);
        public T GetValue<T>(int p_slot) => this[p_slot].Deserialize<T>(Options);
    }
}
