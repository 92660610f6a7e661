/*
 * Scatters maxAmount objects when the game starts. Each is a random toSpawn prefab under
 * spawnedObjectContainer, placed at a random point in the spawnOn collider's bounding box plus
 * manualOffset. Each also gets a random rotation and a uniform random scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnRandomOnPlane : MonoBehaviour
{
    public int maxAmount = 100;
    public GameObject[] toSpawn;
    public Transform spawnedObjectContainer;
    public Vector3 manualOffset = Vector3.zero;
    public Vector2 minMaxScale = Vector2.one;
    public Vector3 randomRotations = Vector3.zero;
    public GameObject spawnOn;

    public void Start()
    {
        StartCoroutine(SpawnObjects());
    }

    private IEnumerator SpawnObjects()
    {
        for (int i = 0; i < maxAmount; i++)
        {
            // Integer Range excludes Length, so every index can be picked; toSpawn must be
            // non-empty.
            var prefab = toSpawn[Random.Range(0, toSpawn.Length)];
            var spawnObject = Instantiate(prefab, spawnedObjectContainer);
            var bounds = spawnOn.GetComponent<Collider>().bounds;

            // Bounds are world-space and axis-aligned, so points fill the whole box, not the
            // collider's exact shape.
            spawnObject.transform.position = manualOffset + new Vector3(Random.Range(bounds.min.x,bounds.max.x), Random.Range(bounds.min.y,bounds.max.y), Random.Range(bounds.min.z,bounds.max.z));
            // Each axis turns between -randomRotations and +randomRotations.
            spawnObject.transform.rotation = Quaternion.Euler(new Vector3(
                Random.Range(-randomRotations.x, randomRotations.x), 
                Random.Range(-randomRotations.y, randomRotations.y), 
                Random.Range(-randomRotations.z, randomRotations.z)));
            // One value on all axes keeps proportions; for example, 1.2 scales every axis by 1.2.
            float rndScale = Random.Range(minMaxScale.x, minMaxScale.y);
            spawnObject.transform.localScale = new Vector3(rndScale, rndScale, rndScale);
        }
        
        // All spawning happens before this single yield, within the first run.
        yield return null;
    }
}
