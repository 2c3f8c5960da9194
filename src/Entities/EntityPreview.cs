using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Entities
{
    /// <summary>
    /// Shows the entity to place at the cursor, with its hit box, and tells whether it touches another entity.
    /// </summary>
    public class EntityPreview : MonoBehaviour
    {
        [SerializeField] SpriteRenderer sprite;
        [SerializeField] BoxCollider2D box;

        /// <summary>
        /// Where the entity's sprite sits from its foot; the preview is drawn at the sprite.
        /// </summary>
        public Vector2 Offset { get; private set; }
        public bool AnyCollision => touching.Count > 0;

        readonly HashSet<Collider2D> touching = new();

        public async void PreviewFor(string id, Vector3? position = null, Action onLoaded = null)
        {
            var prefab = (await Addressables.LoadAssetAsync<GameObject>(id)).GetComponent<Entity>();
            Offset = prefab.model.localPosition;
            box.size = prefab.hitBox.size;
            box.offset = prefab.hitBox.offset - Offset;
            if (position.HasValue) transform.position = position.Value + (Vector3)Offset;
            gameObject.SetActive(true);
            onLoaded?.Invoke();
        }

        public void SetColor(Color color)
        {
            sprite.color = color;
        }

        public void Release()
        {
            gameObject.SetActive(false);
            touching.Clear();
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.GetComponent<Entity>()) touching.Add(other);
        }

        void OnTriggerExit2D(Collider2D other)
        {
            touching.Remove(other);
        }
    }
}
