/*
 * Parses the level, life and bulletSize attributes of each level element into HeroLevelConfig
 * entries on the first call; later calls return at once because heroLevels is then non-null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The hero level table, read once from Resources/PlayerUpdate.xml.
/// </summary>
public static class PlayerUpdate
{
    public static List<HeroLevelConfig> heroLevels;

    public static void ReadXml()
    {
        if (heroLevels != null)
        {
            return;
        }
        TextAsset xml = (TextAsset)Resources.Load("PlayerUpdate");
        // A missing attribute makes its int cast throw.
        heroLevels = XElement.Parse(xml.text).Elements("level").Select(e => new HeroLevelConfig
        {
            level = (int)e.Attribute("level"),
            life = (int)e.Attribute("life"),
            bulletSize = (int)e.Attribute("bulletSize")
        }).ToList();
    }
}
