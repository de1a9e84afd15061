/*
 * Defines an asset type, created from the Boxes/Box Data menu, that describes one kind of box: the
 * effect it has, the value of that effect, the prefab that shows it and how often it spawns.
 */
using UnityEngine;

namespace Boxes
{
    [CreateAssetMenu(fileName = "NewBoxData", menuName = "Boxes/Box Data")]
    public class BoxData : ScriptableObject
    {
        [Header("Игровые параметры")]
        public BoxEffectType effectType; 
        
        [Header("Визуальное представление")]
        public GameObject boxPrefab;     
        
        [Tooltip("Значение эффекта (очки или секунды)")]
        public float effectValue = 1f;   
        
        /// <summary>
        /// Weights are relative to other boxes' weights, not percentages.
        /// </summary>
        [Tooltip("Вес спавна")]
        public float spawnWeight = 10f;

        public enum BoxEffectType
        {
            AddScore,       
            LoseScore,      
            SpecialFurniture 
        }
    }
}
