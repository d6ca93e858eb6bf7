/*
 * Deletes files whose contents no longer match an expected checksum, on a thread-pool worker. The
 * constructor stores a map from file path to expected value, sets running and queues the static
 * worker with itself as the argument. The worker reads each file that exists, compares
 * calcCheckSum against the expected value and deletes the file on a mismatch. It then empties the
 * map and clears running, so callers poll isRunning to learn when the pass has ended.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Threading;
using UnityEngine;

public class AssetBundleValidator {


	volatile Dictionary<string, int> checksums;
	volatile bool running;

	/// <summary>
	/// A null map returns before running is set, so isRunning is false at once and nothing is
	/// checked; if queuing throws, running is reset the same way.
	/// </summary>
	public AssetBundleValidator (Dictionary<string, int> checksums) {
		if (checksums == null) {
			return;
		}
		this.checksums = checksums;

        running = true;
        try {
            ThreadPool.QueueUserWorkItem(RemoveInvalidAssetBundles, this);
        }
        catch (Exception) {
            running = false;
        }
	}

	public bool isRunning {
		get {
			return running;
		}
	}

	private static void RemoveInvalidAssetBundles (System.Object args) {

        var par = (AssetBundleValidator)args;

        try {
            foreach (var pair in par.checksums) {
            
				if ( !File.Exists (pair.Key) ) {
					continue;
				}
				byte[] bytes = File.ReadAllBytes(pair.Key);
				if (bytes == null) {
					continue;
				}
                if (pair.Value != calcCheckSum(bytes, 0))
                {
					File.Delete(pair.Key);
				}
				bytes = null;
			}
        }
        catch (Exception e) {
            // A file that cannot be read or deleted ends the pass, which still finishes below.
            Debug.LogException(e);
        }

        // This clears the caller's own dictionary, because the constructor stored the reference it
        // was given.
        par.checksums.Clear();
        par.checksums = null;
        par.running = false;

        par = null;
	}


    /// <summary>
    /// Keeps two sums from offset onward: cs1 adds each byte and cs2 adds each new cs1. Both are
    /// masked to 8 bits after every 4096-byte block and again at the end, which keeps them in int
    /// range; cs1 becomes the high byte and cs2 the low byte. Example: bytes {1, 2} give cs1 = 3
    /// and cs2 = 1 + 3 = 4, so the result is 0x0304 = 772.
    /// </summary>
    static int calcCheckSum(byte[] bytes, int offset) {
        int cs1 = 0;
        int cs2 = 0;
        int remain = bytes.Length - offset;
        int loopcnt = remain >> 12; // / 4096

        for ( int i = 0; i < loopcnt; i++ ) {
            int i_base = (i << 12) + offset;
            for ( int j = 0; j < 4096; ++j ) {
                cs1 += bytes[i_base + j];	
                cs2 += cs1;	
            }
            cs1 &= 0xFF;
            cs2 &= 0xFF;
        }
        for ( int i = (loopcnt << 12) + offset; i < bytes.Length; i++ ) {
            cs1 += bytes[i];	
            cs2 += cs1;	
        }
        cs1 &= 0xFF;
        cs2 &= 0xFF;
        return (cs1 << 8) | cs2;
    }
}
