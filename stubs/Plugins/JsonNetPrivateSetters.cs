// Stand-in for the JsonNet.PrivateSetters plug-in: a Json.NET contract resolver that fills properties with private setters.
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace JsonNet.PrivateSettersContractResolvers
{
    public class PrivateSetterContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            PropertyInfo info = member as PropertyInfo;
            if (!property.Writable && info != null)
            {
                property.Writable = info.GetSetMethod(true) != null;
            }
            return property;
        }
    }
}
