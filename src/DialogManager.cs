/*
 * Static front end to one dialog box: Awake stores the instance, and DisplayText or RemoveText
 * show or hide the box. A scene must contain an awakened instance before either is called.
 */
using TMPro;
using UnityEngine;

public class DialogManager : MonoBehaviour
{
    public static DialogManager instance;

    [SerializeField] private TextMeshProUGUI dialogText;

    [SerializeField] private GameObject dialogBox;

    void Awake()
    {
        instance = this;
    }

    public static void DisplayText(string text)
    {
        instance.dialogBox.SetActive(true);
        instance.dialogText.text = text;
    }

    public static void RemoveText()
    {
        instance.dialogBox.SetActive(false);
    }
}
