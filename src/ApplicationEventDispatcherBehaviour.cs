/*
 * Concrete subclass of ApplicationEventDispatcher.InternalDispatcherBehaviour that adds no
 * members.
 */
using UnityEngine;

internal class ApplicationEventDispatcherBehaviour : ApplicationEventDispatcher.InternalDispatcherBehaviour
{
}
