/*
 * Year entry that stores a number, shows it as text, and switches the text between the Normal and
 * Hightlight colors.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChronoYear : MonoBehaviour
{
    public Button Button;
    public TextMeshProUGUI Text;
    public Color Normal;
    public Color Hightlight;

    public int Year { get; set; }

    public void SetYear(int year)
    {
        Year = year;
        Text.SetText(year.ToString());
    }

    public void SetHighlight(bool highlight)
    { 
        Text.color = highlight ? Hightlight : Normal;
    }
}
