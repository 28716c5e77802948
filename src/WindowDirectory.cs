/*
 * Empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class WindowDirectory : MonoBehaviour
{
}
