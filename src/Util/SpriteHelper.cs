/*
 * Gives static access to six sprite folders under Sprites/ in Resources, each a lazily loading
 * SpriteCollection. Every getter forwards the name to its collection, so a sprite loads on the
 * first request and comes from the cache after that.
 */
using System;
using UnityEngine;

namespace Util
{
    public static class SpriteHelper
    {
        /// <summary>
        /// These static readonly fields are built when the class is first used, and each collection
        /// loads nothing until asked.
        /// </summary>
        private static readonly SpriteCollection _mapSprites = new SpriteCollection("Sprites/Map/");
        private static readonly SpriteCollection _uiSprites = new SpriteCollection("Sprites/UI/");
        private static readonly SpriteCollection _itemSprites = new SpriteCollection("Sprites/Item/");
        private static readonly SpriteCollection _skillSprites = new SpriteCollection("Sprites/Skill/");
        private static readonly SpriteCollection _roleSprites = new SpriteCollection("Sprites/Role/");
        private static readonly SpriteCollection _bigRoleSprites = new SpriteCollection("Sprites/BigRole/");

        /// <summary>
        /// Exposes the role collection itself, the same instance GetRoleSprite reads, so callers
        /// share its cache.
        /// </summary>
        public static SpriteCollection RoleSpriteCollection
        {
            get { return _roleSprites; }
        }

        // The collections load each sprite when first asked, so there is nothing to wait for.
        public static void Prelaod(Action inCallback)
        {
            // Runs the callback synchronously before returning, so callers can continue at once.
            if (inCallback != null)
            {
                inCallback();
            }
        }

        public static Sprite GetMapSprite(string inName)
        {
            return _mapSprites.GetSprite(inName);
        }

        public static Sprite GetUISprite(string inName)
        {
            return _uiSprites.GetSprite(inName);
        }

        public static Sprite GetItemSprite(string inName)
        {
            return _itemSprites.GetSprite(inName);
        }

        public static Sprite GetSkillSprite(string inName)
        {
            return _skillSprites.GetSprite(inName);
        }

        public static Sprite GetRoleSprite(string inName)
        {
            return _roleSprites.GetSprite(inName);
        }

        public static Sprite GetBigRoleSprite(string inName)
        {
            return _bigRoleSprites.GetSprite(inName);
        }
    }
}
