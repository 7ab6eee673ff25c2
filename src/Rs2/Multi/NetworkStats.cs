/*
 * A Unity component with a public run method whose body is empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rs2.Multi {
  public class NetworkStats : MonoBehaviour {
    public void run() { 
    }
  }
}
