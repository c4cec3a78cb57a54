using UnityEngine;

/* Класс LabelSupport
 * 
 * Этот класс предназначен для работы unity выделению для UI элементов
 * и элементов, которые мы масштабить.
 * 
 * Этот класс не выполняет какой-либо функции сам по себе. */
public class LabelSupport : MonoBehaviour 
{
}
