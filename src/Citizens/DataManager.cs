/*
 * Persistent singleton holding the DamageType assets and looking them up by Id.
 */
using System.Collections.Generic;
using System.Linq;
 using SoltaVex.Citizens.Buildings;
 using UnityEngine;
 using UnityEngine.Serialization;

 namespace SoltaVex.Citizens
 {
     public class DataManager : MonoBehaviour
     {
         public static DataManager Instance;

         public List<DamageType> DamageTypes;

         /// <summary>
         /// Returns the first type with a matching Id, or null when none matches.
         /// </summary>
         public DamageType GetDamageType(string id)
         {
             return DamageTypes.FirstOrDefault(n => n.Id == id);
         }

         /// <summary>
         /// The first instance is kept and survives scene loads; any later duplicate destroys its
         /// own GameObject and stops before DontDestroyOnLoad.
         /// </summary>
         private void Awake()
         {
             if (Instance == null) 
                 Instance = this;
             else
             {
                 Destroy(gameObject);
                 return;
             }
             DontDestroyOnLoad(this);
         }

         private void Start()
         {
         }
     }
 }
