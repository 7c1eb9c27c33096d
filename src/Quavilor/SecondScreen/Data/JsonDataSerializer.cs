using System.Text.Json;

namespace Quavilor.SecondScreen.Data
{
    public static class JsonDataSerializer
    {
        public static string Serialize(object value)
        {
            return JsonSerializer.Serialize(value);
        }
    }
}
