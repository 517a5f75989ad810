/*
 * Stores a value as a mantissa plus a unit index that counts powers of 1000. Most setters run
 * normalize, which moves the mantissa into [1,1000) and lowers the unit when the mantissa drops
 * below 1. Add and Minus rescale both operands to the larger unit before combining. Instance
 * arithmetic changes this object and returns it, while the static Times and Division build a new
 * object. SetNumber(BigNumber) copies the fields without normalizing.
 */
using System;
using System.Globalization;

/// <summary>
/// 大数：number 为尾数，units 为单位（0 无单位，1 K，2 M，3 B，4 T，5 起 aa、ab…），每级 1000 倍
/// </summary>
public class BigNumber
{
    public double number;
    public int units;

    private static readonly string[] UnitNames = { "", "K", "M", "B", "T" };

    public BigNumber()
    {
    }

    public BigNumber(BigNumber other)
    {
        SetNumber(other);
    }

    public static string UnitName(int units)
    {
        if (units < UnitNames.Length)
            return UnitNames[units];
        int i = units - UnitNames.Length;
        // Units past T become two letters: units 5 gives "aa", and units 31 (i = 26) gives "ba".
        return "" + (char)('a' + i / 26) + (char)('a' + i % 26);
    }

    public static int UnitIndex(string unit)
    {
        if (string.IsNullOrEmpty(unit) || unit == "0")
            return 0;
        // Tries every unit index from 1 through the last two-letter name "zz"; an unmatched name
        // falls back to 0.
        for (int i = 1; i < UnitNames.Length + 26 * 26; i++)
        {
            if (UnitName(i) == unit)
                return i;
        }
        return 0;
    }

    public BigNumber SetNumber(double n)
    {
        return SetNumber(n, 0);
    }

    public BigNumber SetNumber(double n, int units)
    {
        number = n;
        this.units = units;
        normalize();
        return this;
    }

    public BigNumber SetNumber(double n, string unit)
    {
        return SetNumber(n, UnitIndex(unit));
    }

    public BigNumber SetNumber(BigNumber other)
    {
        number = other.number;
        units = other.units;
        return this;
    }

    /// <summary>
    /// 尾数保持在 [1,1000)，接近 0 时降到无单位
    /// </summary>
    private void normalize()
    {
        // Without this check Infinity would stay at or above 1000 after every division, and the
        // loop would never end.
        if (double.IsNaN(number) || double.IsInfinity(number))
            return;
        while (Math.Abs(number) >= 1000)
        {
            number /= 1000;
            units++;
        }
        // Lowers the unit only while one is left, so 0.5K becomes 500 and 0.5 with no unit stays
        // 0.5.
        while (units > 0 && Math.Abs(number) < 1)
        {
            number *= 1000;
            units--;
        }
        if (number == 0)
            units = 0;
    }

    private static double valueIn(BigNumber b, int units)
    {
        // Example: 2.5M expressed in K is 2.5 · 1000^(2−1) = 2500.
        return b.number * Math.Pow(1000, b.units - units);
    }

    public BigNumber Add(BigNumber other)
    {
        // Example: 1.5K + 2M uses u = 2, giving 0.0015 + 2 = 2.0015M.
        int u = Math.Max(units, other.units);
        return SetNumber(valueIn(this, u) + valueIn(other, u), u);
    }

    public BigNumber Minus(BigNumber other)
    {
        int u = Math.Max(units, other.units);
        return SetNumber(valueIn(this, u) - valueIn(other, u), u);
    }

    public BigNumber Times(double d)
    {
        return SetNumber(number * d, units);
    }

    public BigNumber Division(double d)
    {
        return SetNumber(number / d, units);
    }

    public static BigNumber Times(BigNumber b, double d)
    {
        return new BigNumber(b).Times(d);
    }

    public static BigNumber Division(BigNumber a, BigNumber b)
    {
        // Returns the plain ratio of the two values, which normalize then assigns a unit if it is
        // 1000 or more.
        return new BigNumber().SetNumber(a.number / b.number * Math.Pow(1000, a.units - b.units));
    }

    /// <summary>
    /// 大于或等于
    /// </summary>
    public bool IsBiggerThan(BigNumber other)
    {
        // Works on a copy so this is unchanged; an equal pair gives 0 and counts as bigger.
        return new BigNumber(this).Minus(other).number >= 0;
    }

    public double TryGetDouble()
    {
        // Math.Pow(1000, units) leaves the double range beyond roughly units 102 and turns into
        // Infinity.
        return number * Math.Pow(1000, units);
    }

    private string format(string pattern)
    {
        return number.ToString(pattern, CultureInfo.InvariantCulture) + UnitName(units);
    }

    /// <summary>
    /// 最多两位小数，如 1.23K
    /// </summary>
    public override string ToString()
    {
        return format("0.##");
    }

    /// <summary>
    /// 三位有效数字，如 1.23K、12.3K、123K
    /// </summary>
    public string To3LengthString()
    {
        double n = Math.Abs(number);
        // Example: mantissa 12.345 uses "0.#" and shows 12.3 followed by the unit name.
        return format(n >= 100 ? "0" : n >= 10 ? "0.#" : "0.##");
    }

    /// <summary>
    /// 至多五位数字，如 123.45K
    /// </summary>
    public string ToMax5LengthString()
    {
        double n = Math.Abs(number);
        return format(n >= 100 ? "0.##" : n >= 10 ? "0.###" : "0.####");
    }
}
