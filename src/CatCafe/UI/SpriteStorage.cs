/*
 * Resolves a Sprite lazily, either from a standalone Resources path or by name from a SpriteAtlas
 * under a Resources path, and keeps it for later reads. Atlases are shared through a static cache
 * keyed by path, so many instances naming the same atlas load it once. The sprite itself is cached
 * per instance only after a non-null result, so failed loads are retried on every read.
 */
using System.Collections.Generic;
using Object = UnityEngine.Object;

#pragma warning disable 618

namespace CatCafe.UI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.U2D;

    public class SpriteStorage
    {
        private enum SpriteStorageType
        {
            Sprite,
            SpriteAtlas
        }

        private readonly SpriteStorageType StorageType;
        private readonly string Path;
        private readonly string SpriteName;

        private Sprite _sprite;

        public SpriteStorage(string path, string spriteName)
        {
            StorageType = SpriteStorageType.SpriteAtlas;
            Path = path;
            SpriteName = spriteName;
        }

        public SpriteStorage(string path)
        {
            StorageType = SpriteStorageType.Sprite;
            Path = path;
            SpriteName = String.Empty;
        }


        /// <summary>
        /// Shared by every instance and never cleared; only atlases that loaded are added, so a
        /// missing path is looked up again each time.
        /// </summary>
        private static IDictionary<string, SpriteAtlas> _atlasCache = new Dictionary<string, SpriteAtlas>();

        private static SpriteAtlas GetOrCacheAtlas(string atlasPath)
        {
            SpriteAtlas bundle = null;

            if (_atlasCache.TryGetValue(atlasPath, out bundle))
            {
                return bundle;
            }

            bundle = Resources.Load<SpriteAtlas>(atlasPath);
            if (bundle != null)
            {
                _atlasCache.Add(atlasPath, bundle);
            }

            return bundle;
        }


        public Sprite Sprite
        {
            get
            {
                // A null or empty path skips loading and returns null, while a cached non-null
                // sprite is returned without touching Resources.
                if (_sprite == null && !string.IsNullOrEmpty(Path))
                {
                    switch (StorageType)
                    {
                        case SpriteStorageType.Sprite:
                        {
                            _sprite = Resources.Load<Sprite>(Path);
                            break;
                        }
                        case SpriteStorageType.SpriteAtlas:
                        {
                            SpriteAtlas atlasBundle = GetOrCacheAtlas(Path);
                            if (atlasBundle != null)
                            {
                                // An atlas that lacks SpriteName yields null here, leaving _sprite
                                // empty for the next read to retry.
                                _sprite = atlasBundle.GetSprite(SpriteName);
                            }
                            else
                            {
                                Debug.LogFormat("Unable to load SpriteAtlas: {0}", Path);
                            }

                            break;
                        }
                    }
                }

                return _sprite;
            }
        }
    }
}
