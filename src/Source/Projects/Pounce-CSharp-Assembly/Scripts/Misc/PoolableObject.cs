/*
 * Base component for objects handed out by ObjectPool, which reads isActive to tell idle from
 * in-use instances. OnSpawn makes an instance idle and hidden, OnFetch marks it in use, and
 * Recycle returns it. Each flag chooses whether the GameObject itself is shown or hidden at that
 * step. The timed Recycle overload defers the return through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoolableObject : MonoBehaviour
{
    public bool parentToPool = true;
    public bool resetScale = true;
    public bool activateGameObjectOnSpawn = true;
    public bool deactivateGameObjectOnRecycle = true;

    [HideInInspector]
    public bool isActive;

    Coroutine recycleRoutine;

    public virtual void OnSpawn()
    {
        // Always hides the object on creation, whatever activateGameObjectOnSpawn says.
        isActive = false;

        gameObject.SetActive(false);
    }

    public virtual void OnFetch()
    {
        isActive = true;

        if (activateGameObjectOnSpawn)
        {
            gameObject.SetActive(true);
        }
    }

    public virtual void Recycle()
    {
        isActive = false;

        if (deactivateGameObjectOnRecycle)
        {
            gameObject.SetActive(false);
        }
    }

    public void Recycle(float duration)
    {
        // A new timed recycle cancels any pending one, so only the latest duration counts.
        if (recycleRoutine != null)
        {
            StopCoroutine(recycleRoutine);
        }

        recycleRoutine = StartCoroutine(RecycleRoutine(duration));
    }

    IEnumerator RecycleRoutine(float duration)
    {
        yield return new WaitForSeconds(duration);

        Recycle();

        recycleRoutine = null;
    }
}
