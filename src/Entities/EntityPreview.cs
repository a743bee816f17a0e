/*
 * Shows a placement preview of an entity. PreviewFor loads the entity prefab by its addressable
 * id, copies its model under this object and matches the capsule size, and SetColor then recolors
 * the sprites. Trigger contacts are tracked so AnyCollision can report overlap with other
 * colliders. Release destroys the model copy and hides the preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Entities
{
    public class EntityPreview : MonoBehaviour
    {
        private SpriteRenderer[] spriteRenderers = Array.Empty<SpriteRenderer>();
        private Color CurrentColor { get; set; } = Color.white;

        private readonly List<Collider2D> collisions = new();
        private CapsuleCollider2D collider;
        public Vector2 Offset { get; private set; }

        private bool _readyModel;
        private GameObject _model;


        private void Awake()
        {
            collider = GetComponent<CapsuleCollider2D>();
        }

        public void SetColor(Color color)
        {
            // Ignored while loading, because spriteRenderers has not yet been set for the new
            // model.
            if (!_readyModel)
                return;
            // Calls with the same color skip the loop. OnDisable resets the color to clear, so
            // after re-enabling, the next SetColor repaints unless it also passes clear.
            if (CurrentColor == color)
                return;

            CurrentColor = color;
            foreach (var c in spriteRenderers)
            {
                c.color = CurrentColor;
            }
        }

        /// <summary>
        /// Callers cannot await this method, so onLoadCompleted is the signal that the model is
        /// ready.
        /// </summary>
        public async void PreviewFor(string entityID, Vector3? syncPosition = null, Action onLoadCompleted = null)
        {
            _readyModel = false;
            this.gameObject.SetActive(true);
            var prefab = await Addressables.LoadAssetAsync<GameObject>(entityID);
            var model = prefab.GetComponent<Entity>().model;
            collider.size = prefab.GetComponent<CapsuleCollider2D>().size;
            // Offset is the model's local position in the prefab. The copy is placed at zero and
            // the whole preview is shifted by Offset instead. Example: an offset of (0, 0.5) with
            // sync position (2, 3, 0) puts the preview at (2, 3.5, 0).
            Offset = model.transform.localPosition;
            
            this._model = Instantiate(model, transform);
            _model.transform.localPosition = Vector3.zero;
            if (syncPosition != null)
            {
                transform.position = syncPosition.Value + (Vector3) Offset;
            }

            spriteRenderers = this._model.GetComponentsInChildren<SpriteRenderer>();

            _readyModel = true;
            onLoadCompleted?.Invoke();
        }

        private void OnDisable()
        {
            CurrentColor = Color.clear;
        }

        public void Release()
        {
            if (_model)
                Destroy(_model.gameObject);
            this.gameObject.SetActive(false);
        }

        public bool AnyCollision => collisions.Any();

        private void OnTriggerEnter2D(Collider2D col)
        {
            // Every trigger contact is recorded regardless of the other collider's type.
            collisions.Add(col);
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            collisions.Remove(other);
        }
    }
}
