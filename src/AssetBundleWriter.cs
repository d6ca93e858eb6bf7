/*
 * Writes a byte array to a file on a thread-pool worker, but only when its checksum matches the
 * expected value. The constructor stores path, data and checksum, then queues the static
 * WriteAssetBundle with itself. The worker deletes any existing file, computes CalcCheckSum and
 * writes only on a match; it then drops the array and clears running. Callers poll isRunning and
 * then read isChecksumError, which is true for a mismatch or for any exception.
 */
using System;
using System.IO;

using System.Threading;
using UnityEngine;


public class AssetBundleWriter {
    volatile byte[] bytes;
    volatile int checksum;
    volatile bool checksumError;
    volatile bool running;
    volatile string path = string.Empty;

    /// <summary>
    /// A null path or bytes, or a negative checksum, returns before running is set, so isRunning is
    /// false at once, isChecksumError stays false and nothing is written.
    /// </summary>
    public AssetBundleWriter (string path, byte[] bytes, int checksum) {
        if (path == null) {
            return;
        }
        if (bytes == null) {
            return;
        }
        if (checksum < 0) {
            return;
        }

        this.path = path;
        this.bytes = bytes;
        this.checksum = checksum;
        this.checksumError = false;
        running = true;
        try {
            ThreadPool.QueueUserWorkItem(WriteAssetBundle, this);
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
    
    public bool isChecksumError {
        get {
            return checksumError;
        }
    }
    
    
    private static void WriteAssetBundle (System.Object args) {
        
        var par = (AssetBundleWriter)args;
        
        try {
            // The old file is deleted before the check, so a mismatch leaves no file at the path
            // rather than the previous one.
            if (File.Exists(par.path)) File.Delete(par.path);
            par.checksumError = ( par.checksum != CalcCheckSum(par.bytes, 0) );
            if (!par.checksumError) File.WriteAllBytes(par.path, par.bytes);
        }
        catch (Exception e) {
            Debug.LogException(e);
            par.checksumError = true;
        }
        finally {
            // Because this runs after success, mismatch or exception alike, a poller always sees
            // the pass end and the array is released.
            par.bytes = null;
            par.running = false;
        }
        
        par = null;
    }
    
    
    /// <summary>
    /// Uses the same steps as AssetBundleValidator.calcCheckSum, so the same bytes give the same
    /// value in both.
    /// </summary>
    static int CalcCheckSum(byte[] bytes, int offset) {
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
