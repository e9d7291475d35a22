// Replaces the Asphalt mod kit: JSON file storages with defaults, and one storage file per user.
using System;
using System.Collections.Generic;
using System.IO;
using Asphalt.Service;
using Eco.Gameplay.Players;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Asphalt.Service
{
	public interface IReloadable
	{
		void Reload();
	}

	/// <summary>One top-level key of a storage file and the value it gets when the file lacks it.</summary>
	public class KeyDefaultValue
	{
		public string Key { get; }

		public object DefaultValue { get; }

		public KeyDefaultValue(string key, object defaultValue)
		{
			Key = key;
			DefaultValue = defaultValue;
		}
	}
}

namespace Asphalt.Storeable
{
	public interface IStorage : IReloadable
	{
		T Get<T>(string key);

		void Set<K>(string key, K value);

		IDictionary<string, object> GetContent();
	}

	public interface IUserStorageCollection
	{
		IStorage GetStorage(User user);
	}

	/// <summary>
	/// One JSON object file, key to value. Values read from disk stay JSON until a Get converts
	/// them; the converted object is kept, so later Gets return the same instance until the next
	/// Set or Reload of it.
	/// </summary>
	internal class JsonFileStore : IStorage
	{
		readonly string path;
		readonly Func<KeyDefaultValue[]> defaults;
		readonly JsonSerializerSettings settings;
		readonly JsonSerializer serializer;
		readonly object locker = new object();
		Dictionary<string, object> content = new Dictionary<string, object>();

		/// <param name="defaults">null for a storage without defaults: a missing file then stays missing.</param>
		/// <param name="typed">writes the CLR type of each value ($type), so values come back as that type.</param>
		internal JsonFileStore(string path, Func<KeyDefaultValue[]> defaults, bool typed)
		{
			this.path = path;
			this.defaults = defaults;
			settings = new JsonSerializerSettings
			{
				Formatting = Formatting.Indented,
				TypeNameHandling = typed ? TypeNameHandling.Auto : TypeNameHandling.None,
				DateParseHandling = DateParseHandling.None,
				Converters = { new StringEnumConverter() },
			};
			serializer = JsonSerializer.Create(settings);
			Reload();
		}

		/// <summary>Re-reads the file (throws on invalid JSON), adds missing default keys and writes them back.</summary>
		public void Reload()
		{
			lock (locker)
			{
				bool exists = File.Exists(path);
				Dictionary<string, object> read = exists
					? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path), settings) ?? throw new JsonException(path + " holds no JSON object.")
					: new Dictionary<string, object>();
				bool changed = defaults != null && !exists;
				foreach (KeyDefaultValue d in defaults?.Invoke() ?? new KeyDefaultValue[0])
				{
					if (!read.ContainsKey(d.Key))
					{
						read[d.Key] = d.DefaultValue;
						changed = true;
					}
				}
				content = read;
				if (changed)
					Write();
			}
		}

		public T Get<T>(string key)
		{
			lock (locker)
			{
				if (!content.TryGetValue(key, out object value) || value == null)
					return default;
				if (value is T same)
					return same;
				T converted = JToken.FromObject(value, serializer).ToObject<T>(serializer);
				content[key] = converted;
				return converted;
			}
		}

		/// <summary>Keeps this instance and writes the whole file.</summary>
		public void Set<K>(string key, K value)
		{
			lock (locker)
			{
				content[key] = value;
				Write();
			}
		}

		public IDictionary<string, object> GetContent()
		{
			return content;
		}

		void Write()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, JsonConvert.SerializeObject(content, typeof(Dictionary<string, object>), settings));
		}
	}

	/// <summary>One typed storage per user, in &lt;folder&gt;/&lt;SteamId, else SlgId, else Id&gt;.json.</summary>
	internal class UserStoreCollection : IUserStorageCollection
	{
		readonly string folder;
		readonly Dictionary<string, IStorage> storages = new Dictionary<string, IStorage>();

		internal UserStoreCollection(string folder)
		{
			this.folder = folder;
		}

		public IStorage GetStorage(User user)
		{
			string name = !string.IsNullOrEmpty(user.SteamId) ? user.SteamId
				: !string.IsNullOrEmpty(user.SlgId) ? user.SlgId
				: user.Id.ToString();
			lock (storages)
			{
				if (!storages.TryGetValue(name, out IStorage storage))
					storages[name] = storage = new JsonFileStore(Path.Combine(folder, name + ".json"), null, true);
				return storage;
			}
		}
	}
}
