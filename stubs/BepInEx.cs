/*
 * Stand-in for BepInEx, with only the members that the add-on and the example call. Settings live
 * in memory, keyed by their key, and are not written to a file; the log writes to the console.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx {
  [AttributeUsage(AttributeTargets.Class)]
  public class BepInPlugin : Attribute {
    public BepInPlugin(string GUID, string Name, string Version) {
      this.Name = Name;
    }

    public string Name { get; }
  }

  public abstract class BaseUnityPlugin : MonoBehaviour {
    protected BaseUnityPlugin() {
      Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
    }

    protected ManualLogSource Logger { get; }
    public ConfigFile Config { get; } = new ConfigFile();
  }
}

namespace BepInEx.Logging {
  public class ManualLogSource {
    private readonly string m_sourceName;

    public ManualLogSource(string sourceName) {
      m_sourceName = sourceName;
    }

    public void LogWarning(object data) {
      Console.WriteLine("[Warning:" + m_sourceName + "] " + data);
    }
  }
}

namespace BepInEx.Configuration {
  public class ConfigFile {
    public readonly Dictionary<string, ConfigEntryBase> Entries = new Dictionary<string, ConfigEntryBase>();

    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) {
      return Bind(section, key, defaultValue, new ConfigDescription(description, null));
    }

    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription) {
      var entry = new ConfigEntry<T>(defaultValue, configDescription.AcceptableValues);
      // Entries are keyed by key alone, and a repeated Bind replaces the entry. BepInEx keys them
      // by section and key and returns the entry already bound.
      Entries[key] = entry;
      return entry;
    }
  }

  public class ConfigDescription {
    public ConfigDescription(string description, AcceptableValueBase acceptableValues) {
      AcceptableValues = acceptableValues;
    }

    public AcceptableValueBase AcceptableValues { get; }
  }

  public abstract class AcceptableValueBase {
    public abstract object Clamp(object value);
  }

  public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable {
    private readonly T m_min;
    private readonly T m_max;

    public AcceptableValueRange(T minValue, T maxValue) {
      m_min = minValue;
      m_max = maxValue;
    }

    public override object Clamp(object value) {
      var v = (T)value;
      return v.CompareTo(m_min) < 0 ? m_min : v.CompareTo(m_max) > 0 ? m_max : v;
    }
  }

  public abstract class ConfigEntryBase {
    /// <summary>Sets the value from its text, as a configuration manager does.</summary>
    public abstract void SetSerializedValue(string value);
  }

  public sealed class ConfigEntry<T> : ConfigEntryBase {
    private readonly AcceptableValueBase m_range;
    private T m_value;

    internal ConfigEntry(T value, AcceptableValueBase range) {
      m_value = value;
      m_range = range;
    }

    public event EventHandler SettingChanged;

    /// <summary>Kept inside its range; raises SettingChanged when it changes.</summary>
    public T Value {
      get => m_value;
      set {
        value = m_range == null ? value : (T)m_range.Clamp(value);
        if (Equals(value, m_value)) {
          return;
        }

        m_value = value;
        SettingChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public override void SetSerializedValue(string value) {
      // Text that does not convert throws here, and the example host reports it as a format error.
      // BepInEx's SetSerializedValue logs a warning instead and keeps the old value.
      Value = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }
  }
}
