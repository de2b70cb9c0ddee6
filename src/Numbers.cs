/*
 * Returns distinct random integers from 0 to max minus 1 in the order they were first drawn,
 * drawing 10 * max + 1 more times and skipping any value already held.
 */
using System;
using System.Collections.Generic;

public class Numbers
{
    public List<int> RandomNumbers(int max)
    {

        List<int> result = new List<int>();
        System.Random rnd = new System.Random();
        int number = rnd.Next(0, max);
        result.Add(number);

        for (int i = 0; i <= 10 * max; i++)
        {

            number = rnd.Next(0, max);
            if (!result.Contains(number))
            {
                result.Add(number);
            }
        }
        return result;
    }
}
