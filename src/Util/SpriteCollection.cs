/*
 * Loads sprites by name from one Resources folder on the first request and keeps them, so later
 * requests skip the load.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Util
{
    // The sprites of one atlas, loaded from a Resources folder by sprite name and kept.
    public class SpriteCollection
    {
        private readonly string _folder;
        private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

        public SpriteCollection(string inFolder)
        {
            _folder = inFolder;
        }

        public Sprite GetSprite(string inName)
        {
            if (string.IsNullOrEmpty(inName))
            {
                return null;
            }

            Sprite sprite;
            if (!_sprites.TryGetValue(inName, out sprite))
            {
                sprite = Resources.Load<Sprite>(_folder + inName);
                // A failed load is cached as null too, so a missing sprite is not retried on later
                // calls.
                _sprites[inName] = sprite;
            }
            return sprite;
        }
    }
}
