using Xunit;

public class BigNumberTests
{
    static BigNumber N(double n, string unit = "") => new BigNumber().SetNumber(n, unit);

    [Fact]
    public void AmountsKeepAMantissaBelowAThousandAndAUnit()
    {
        BigNumber b = N(1500000);
        Assert.Equal((1.5, 2), (b.number, b.units));
        Assert.Equal((2.5, 5), (N(2500, "T").number, N(2500, "T").units));
        Assert.Equal((250.0, 0), (N(0.25, "K").number, N(0.25, "K").units));
    }

    [Fact]
    public void AddingAndSubtractingWorkAcrossUnits()
    {
        BigNumber b = N(1.5, "M").Add(N(500, "K"));
        Assert.Equal((2.0, 2), (b.number, b.units));
        b = N(1, "K").Minus(N(999.95));
        Assert.Equal(0, b.units);
        Assert.True(b.number <= 0.1);
        Assert.Equal((0.0, 0), (N(3, "B").Minus(N(3000, "M")).number, N(3, "B").Minus(N(3000, "M")).units));
    }

    [Fact]
    public void ComparisonMeansAtLeast()
    {
        Assert.True(N(1, "K").IsBiggerThan(N(999)));
        Assert.False(N(999).IsBiggerThan(N(1, "K")));
        Assert.True(N(2, "M").IsBiggerThan(N(2000, "K")));
        Assert.False(N(0).IsBiggerThan(N(0.5)));
    }

    [Fact]
    public void TimesDivisionAndDoubles()
    {
        Assert.Equal(1500.0, BigNumber.Times(N(1.5), 1000).TryGetDouble(), 6);
        Assert.Equal(4.0, BigNumber.Division(N(2, "M"), N(500, "K")).TryGetDouble(), 6);
        Assert.Equal((1.0, 1), (N(2, "K").Division(2).number, N(2, "K").Division(2).units));
    }

    [Fact]
    public void DisplayIsShortWithTheUnit()
    {
        Assert.Equal("1.23K", N(1234.5).ToString());
        Assert.Equal("12.3M", N(12345678).To3LengthString());
        Assert.Equal("123K", N(123456).To3LengthString());
        Assert.Equal("123.46K", N(123456).ToMax5LengthString());
        Assert.Equal("7", N(7).ToString());
    }
}
