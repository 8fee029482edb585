/*
 * Shows a random addition problem and collects the player's answer through the digit keypad
 * handlers, each of which feeds AddNum. Typing the exact sum fires onRightAnswer and destroys the
 * splash. Pressing another key after a wrong two-digit entry destroys it without the callback.
 */
using UnityEngine;

public class CalculatorSplashController : MonoBehaviour
{
    public tk2dTextMesh equationText;
    public tk2dTextMesh answerText;
    private int answer;
    /// <summary>
    /// Invoked just before the splash destroys itself, when the typed number equals the sum; it may
    /// be left null.
    /// </summary>
    public System.Action onRightAnswer;

    void Start()
    {
        answer = GenerateNewEquation();
    }

    int GenerateNewEquation()
    {
        // Random.Range with ints excludes the upper bound, so each operand is 10..48 and the sum
        // is 20..96, which is always two digits.
        int a = Random.Range(10, 49);
        int b = Random.Range(10, 49);

        equationText.SetText(string.Format("{0} {1} + {2}", Localization.Instance.GetLocalization("CalculatorText"), a, b));
        return a + b;
    }

    void AddNum(int num)
    {
        // Because the sum has two digits, a two-character entry that reaches this point was
        // already checked and was wrong, so the next key press closes the splash instead of adding
        // a digit.
        if (answerText.text.Length >= 2)
        {
            Close();
            return;
        }

        // A leading "0", as set by Clear, is replaced rather than appended to. For a sum of 57,
        // pressing 5 then 7 gives "5" and then "57".
        if (answerText.text[0] == '0')
        {
            answerText.SetText(num.ToString());
        }
        else
        {
            answerText.SetText(answerText.text + num);
        }

        int ans = -1;
        // If parsing fails, ans stays -1, which never equals a sum of two positive operands.
        int.TryParse(answerText.text, out ans);

        if (answer == ans)
            OnRightAnswer();
    }

    void Clear()
    {
        answerText.SetText("0");
    }

    void OnRightAnswer()
    {
        if (onRightAnswer != null)
            onRightAnswer();
        Close();
    }

    public void Close()
    {
        Destroy(gameObject);
    }

    public void OnPressKey0()
    {
        AddNum(0);
    }

    public void OnPressKey1()
    {
        AddNum(1);
    }

    public void OnPressKey2()
    {
        AddNum(2);
    }

    public void OnPressKey3()
    {
        AddNum(3);
    }

    public void OnPressKey4()
    {
        AddNum(4);
    }

    public void OnPressKey5()
    {
        AddNum(5);
    }

    public void OnPressKey6()
    {
        AddNum(6);
    }

    public void OnPressKey7()
    {
        AddNum(7);
    }

    public void OnPressKey8()
    {
        AddNum(8);
    }

    public void OnPressKey9()
    {
        AddNum(9);
    }

    public void OnPressKeyC()
    {
        Clear();
    }
}
