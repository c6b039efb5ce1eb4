/*
 * Serves config components and the hero level table. GetConfig caches each component by name and
 * loads the asset 'Config/' plus the name only on a miss. The hero queries make PlayerUpdate read
 * its XML before searching it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZPStudio;

public class ConfigManager : TSingleton<ConfigManager>
{
    Dictionary<string, Component> configs = new Dictionary<string, Component>();

    /// <summary>
    /// The T component of the asset "Config/" + name, loaded once.
    /// </summary>
    public T GetConfig<T>(string name) where T : Component
    {
        Component config;
        // config == null also catches a destroyed component, which Unity compares equal to null,
        // so it is reloaded.
        if (!configs.TryGetValue(name, out config) || config == null)
        {
            GameObject asset = (GameObject)Resources.Load("Config/" + name);
            configs[name] = config = asset.GetComponent<T>();
        }
        return (T)config;
    }

    public HeroLevelConfig GetHeroLevelConfig(int level)
    {
        PlayerUpdate.ReadXml();
        return PlayerUpdate.heroLevels.Find(h => h.level == level);
    }

    public int RoleMaxLevel
    {
        get
        {
            PlayerUpdate.ReadXml();
            return PlayerUpdate.heroLevels.Max(h => h.level);
        }
    }
}
