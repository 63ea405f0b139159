using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line in the editor's hierarchy list: shows the name of the object it watches and removes
/// itself once that object is gone. The editor colours buttonImageName to mark the selection.
/// </summary>
public class ModHierarchyEntry : MonoBehaviour
{
    public GameObject objectToWatch;
    public Image buttonImageName;
    public TextMeshProUGUI txtName;

    void Update()
    {
        if (objectToWatch == null)
        {
            Destroy(gameObject);
            return;
        }
        if (txtName != null)
        {
            txtName.text = objectToWatch.name;
        }
    }
}
