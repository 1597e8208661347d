/*
 * Shifts a text RectTransform right and down while pressed, then restores the position saved in
 * Start on release.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonPos : MonoBehaviour
{
    public RectTransform textRect;
    private Vector3 pos;
    public int offsetX = 2;
    public int offsetY = 2;
    void Start()
    {
        // Saved once so that Up returns here and repeated Down calls never stack offsets.
        pos = textRect.localPosition;
    }
    public void Down()
    {
        textRect.localPosition = new Vector3(pos.x + offsetX, pos.y - offsetY, pos.z);
    }
    public void Up()
    {
        textRect.localPosition = pos;
    }
}
