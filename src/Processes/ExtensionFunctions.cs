/*
 * Adds an in-place Shuffle to any IList, using one shared Random.
 */
using System;
using System.Collections.Generic;

namespace RentaTia.Processes
{
	public static class ExtensionFunctions
	{
	    private static Random rng = new Random();  


	    public static void Shuffle<T>(this IList<T> list)  
	    {  
	        int n = list.Count;  
	        while (n > 1) {  
	            n--;  
	            // k is in 0..n, so slot n may swap with itself; Count 3 gives n=2, then n=1.
	            int k = rng.Next(n + 1);  
	            T value = list[k];  
	            list[k] = list[n];  
	            list[n] = value;  
	        }  
	    }  
	}
}
