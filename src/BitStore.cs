/*
 * Packs boolean flags into a list of 32-bit ints and turns them into a comma-separated save line
 * and back. Bit n lives in int n / 32 at position n % 32. SetBit and LoadSaveString grow the list
 * with zeros or loaded values as needed, so a store made with the empty constructor works once
 * either of them has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Norvitia;

public class BitStore
{
    private List<int> bits;
    private const int BitSize = 32;

    public BitStore(int numberOfBits)
    {
        // One int per 32 bits plus one: 31 bits gives 1 int, and 32 bits gives 2.
        int numberOfInts = GetIndex(numberOfBits);
        numberOfInts++;
        this.bits = new List<int>(numberOfInts);

        for (int i = 0; i < numberOfInts; i++)
        {
            this.bits.Add(0);
        }
    }

    public BitStore() { }

    public void SetBit(int bit, bool value)
    {
        int index = GetIndex(bit);
        int mask = bit % BitSize;

        if (this.bits == null)
        {
            this.bits = new List<int>();
        }

        while (this.bits.Count < index + 1)
        {
            this.bits.Add(0);
        }

        if (value)
        {
            // Bit 37 lands in int 1 at position 5, so this ORs in 32. Position 31 sets the sign
            // bit, which makes the stored int negative.
            this.bits[index] |= (1 << mask);
        }
        else
        {
            this.bits[index] &= ~(1 << mask);
        }
    }

    public bool GetBit(int bit)
    {
        int index = GetIndex(bit);
        int mask = bit % BitSize;

        if (this.bits == null || this.bits.Count < index + 1)
        {
            return false;
        }

        return (this.bits[index] & (1 << mask)) != 0;
    }

    private int GetIndex(int bit)
    {
        return bit / BitSize;
    }

    public void SetAllBits(bool value)
    {
        if (value)
        {
            for (int i = 0; i < this.bits.Count; i++)
            {
                this.bits[i] = ~0;
            }
        }
        else
        {
            for (int i = 0; i < this.bits.Count; i++)
            {
                this.bits[i] = 0;
            }
        }
    }

    public string GetSaveString()
    {
        string saveLine = string.Empty;

        if (this.bits != null && this.bits.Count > 0)
        {
            for (int i = 0; i < this.bits.Count; i++)
            {
                // Each value gets a trailing comma, so [5, 0] saves as "5,0,". A null or empty
                // list saves as an empty string.
                saveLine += this.bits[i] + ",";
            }
        }
        return saveLine;
    }

    public void LoadSaveString(string saveline)
    {
        if (kTools.IsValidString(saveline, 2))
        {
            // RemoveEmptyEntries drops the empty piece after the trailing comma. Loaded values
            // overwrite ints in order and extra ones are appended, while ints past the loaded
            // count keep their values.
            string[] bitsToLoad = saveline.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

            if (this.bits == null)
            {
                this.bits = new List<int>();
            }

            for (int i = 0; i < bitsToLoad.Length; i++)
            {
                int bit = kTools.TryParseInt(bitsToLoad[i], -1);

                if (this.bits.Count < i + 1)
                {
                    this.bits.Add(bit);
                }
                else
                {
                    this.bits[i] = bit;
                }
            }
        }
    }

}
