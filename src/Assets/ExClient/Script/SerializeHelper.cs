using UnityEngine;
using Newtonsoft.Json;

// Keeps an object in PlayerPrefs as a JSON string under the given key.
public static class SerializeHelper
{
	public static void Serialize<T>(string key, T obj)
	{
		PlayerPrefs.SetString(key, JsonConvert.SerializeObject(obj));
	}

	// default(T) when nothing is stored under the key.
	public static T Deserialize<T>(string key)
	{
		if (!PlayerPrefs.HasKey(key)) {
			return default(T);
		}
		JsonSerializerSettings settings = new JsonSerializerSettings();
		settings.ObjectCreationHandling = ObjectCreationHandling.Replace;
		return JsonConvert.DeserializeObject<T>(PlayerPrefs.GetString(key), settings);
	}
}
