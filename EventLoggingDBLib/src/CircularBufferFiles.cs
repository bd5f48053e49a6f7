using System;
using System.Collections;
using System.IO;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Linq;

namespace EventLoggingDBLib
{
  public class CircularBufferFiles
  {
    /// <summary>
    /// Picks the smallest non-empty file as the rotation point, then copies the buffer files into
    /// ./binLog_N.bin in that order. Throws if files is empty, because files[0] is read first.
    /// </summary>
    public static string[] OrderCircularBufferFiles(String[] files)
    {
      String[] circularBufferFiles = new string[files.Length];
      ArrayList orderedFiles         = new ArrayList();                    
      // An empty files[0] starts at the largest size, so the first non-empty file replaces it.
      FileInfo previewFile         = new FileInfo(files[0]);
      long     sizeOfSmallestFile  = (previewFile.Length != 0) ? previewFile.Length : long.MaxValue;
      int      indexOfSmallestFile = 0;
      for (int i = 1; i < files.Length; i++)
      {
        FileInfo currentFile = new FileInfo(files[i]);
        if ((currentFile.Length != 0) && (currentFile.Length < sizeOfSmallestFile))
        {
          // we need to skip any files that are 0 length, so don't include these files
          indexOfSmallestFile = i;
          sizeOfSmallestFile  = currentFile.Length;
        }
      }

      // we want to order the files starting from the smallest file
      for (int i = 0; i < files.Length; i++)
      {
        // This walks backwards from the smallest file and wraps around. With 4 files and the
        // smallest at index 1, the order is 1, 0, 3, 2.
        circularBufferFiles[i] = files[(files.Length + indexOfSmallestFile - i) % files.Length];
      }

      for (int i = 0; i < circularBufferFiles.Length; i++)
      {
        // copy the information from the database and place it in 'any' path that isn't the same as the current directory
        File.Delete("./binLog_" + i + ".bin");
        // Any earlier binLog_N.bin in the working directory is deleted first because File.Copy
        // will not overwrite an existing file.
        File.Copy(circularBufferFiles[i], "./binLog_" + i+ ".bin");

        FileInfo finfo = new FileInfo("./binLog_" + i + ".bin");                    // temporary variable used to check to see if the size of the file is 0, for some
        // Empty copies are left out of the result, so it can be shorter than the input and its
        // indexes need not line up with the binLog_N numbers.
        if(finfo.Length != 0) {
          orderedFiles.Add("./binLog_" + i + ".bin"); // reason even when a copy is placed in the bin, it tries to resolve the path with the original (that's why './')
        }                                          
      }

      //We have to return an array and not a list, since this is what the database expects as a param
      return (String[]) orderedFiles.ToArray(typeof(string)); 
    }

    /// <summary>
    /// Returns the index of the first stored file whose first 2048 bytes match the given file, or
    /// -1 when none match.
    /// </summary>
    private static int FindCircularBufferFileOverlap(string oldestNewFile, List<string> orderedFileInfoList) {
      for (int i = 0; i < orderedFileInfoList.Count; i++) {
        string testFile = orderedFileInfoList[i];

        if (FileEquals(testFile, oldestNewFile))
          return i;
      }

      return -1;
    }

    // This may not be the best spot for this method, but putting it here to get it done in a maintainable manner
    //   Course we could also argue we should just create a DatalogLib project that's shared by both the parsing and
    //   the Datalog2DB lib
    public static ArrayList ConstructAllRecords(string[] orderedBufferFileNames, string oldFilePath) {
      // The result holds two items: index 0 is the boxed int where inserting started, and index 1
      // is the List<string> of datalog paths after the merge.
      ArrayList toReturn = new ArrayList();

      //  pass back the location/index of where the new data should be inserted into the file list
      
      
      //Find all the datlog files that atleast start with datlog-XX

      DirectoryInfo dInfo = new DirectoryInfo(oldFilePath);
      FileInfo[] dFilesInfo = dInfo.GetFiles("datlog-*.txt");

      List<string> fileInfoList = new List<string>();

      // The list is pre-sized so each file can be put in place by its number. Numbers must run
      // 1..N with no gaps, or slots stay "" or the index goes out of range.
      for (int count = 0; count < dFilesInfo.Length; count++) {
        fileInfoList.Add("");
      }


      //It might not be sorted so we should sort it
      foreach (FileInfo a in dFilesInfo) {
        int startIndex = a.Name.IndexOf("datlog-");
        int endIndex = a.Name.IndexOf(".", startIndex);

        string num = a.Name.Substring(startIndex + "datlog-".Length, endIndex - startIndex - "datlog-".Length);

        // Throws FormatException when the text between "datlog-" and "." is not an integer.
        int mynum = Convert.ToInt32(num);

        // Files are numbered from 1, so datlog-01.txt goes in slot 0.
        fileInfoList[mynum - 1] = a.FullName;
      }

      //We are going to find the oldest file, and search for its overlap on our list of new files.
      //orderedBufferFileNames is in order of oldest to newest
      //fileInfoList is a list of the log files currently stored, oldest to newest
      
      int insertStartFileIndex = FindCircularBufferFileOverlap(orderedBufferFileNames[orderedBufferFileNames.Length - 1], fileInfoList);

      //If there is no overlap then anything new we can just insert at the end
      if (insertStartFileIndex == -1) {
        // With no match, all new files are appended after the last stored one.
        insertStartFileIndex = fileInfoList.Count;
      }

      // This is recorded before the loop moves insertStartFileIndex forward, so callers get the
      // first slot that was written.
      toReturn.Add(insertStartFileIndex);


      //orderedBufferFilePaths = List of new BINARY log file (15 of them right now)
      //First we need to figure out which of our new orderedBufferFilePatsh is newer (if insertStartFileIndex = index of oldest file then the last element of our new file)
      //since we are working backwards we are going to try to overlap our newest bini file indside of that list
      for (int newBINindex = orderedBufferFileNames.Length - 1; newBINindex >= 0; newBINindex--) {
        string fileName = orderedBufferFileNames[newBINindex];
        
        // Once writing passes the end of the list, a new name is made from the last name's number
        // plus one. An empty folder falls back to datlog-00, so the first file made is datlog-01.
        if (insertStartFileIndex == fileInfoList.Count) {
          // The new inserted file needs a new datlog file name after the last one in the list
          string fileNameInList = "";
          if (fileInfoList.Count != 0)
            fileNameInList = fileInfoList[fileInfoList.Count - 1];
          else
            fileNameInList = oldFilePath + "\\datlog-00.txt";

          // increment the number of the datalog file to create a new filename
          int startIndex = fileNameInList.IndexOf("datlog-");
          int endIndex = fileNameInList.IndexOf(".", startIndex);

          string str = fileNameInList.Substring(startIndex + "datlog-".Length, endIndex - startIndex - "datlog-".Length);

          int num = Convert.ToInt32(str);
          ++num;
          string numString = num.ToString();
          // Pads to two digits, so 9 becomes "09". From 100 on the names get three digits.
          if (num < 10)
            numString = "0" + numString;

          string newFileName = fileNameInList.Substring(0, startIndex + "datlog-".Length) + numString + fileNameInList.Substring(endIndex);

          fileInfoList.Add(newFileName);
        }

        string targetFile = fileInfoList[insertStartFileIndex];
        // Delete comes first because File.Copy will not overwrite the target.
        File.Delete(targetFile);
        File.Copy(fileName, targetFile);

        insertStartFileIndex++;
      }

      toReturn.Add(fileInfoList);

      return toReturn;
    }

    /// <summary>
    /// Both files are opened with FileMode.Open and the default sharing, so a missing or locked
    /// file throws instead of counting as a mismatch.
    /// </summary>
    private static bool FileEquals(string fileName1, string fileName2) {
      using (FileStream fs1 = new FileStream(fileName1, FileMode.Open))
      using (FileStream fs2 = new FileStream(fileName2, FileMode.Open))
        return PartialStreamEquals(fs1, fs2);
    }

    private static bool StreamEquals(Stream stream1, Stream stream2) {
      const int bufferSize = 2048;
      byte[] buffer1 = new byte[bufferSize];
      byte[] buffer2 = new byte[bufferSize];

      int count1, count2;

      do {
        count1 = stream1.Read(buffer1, 0, bufferSize);
        count2 = stream2.Read(buffer2, 0, bufferSize);

        if (count1 != count2)
              return false;

        // Both streams ended together with all blocks equal.
        if (count1 == 0)
          return true;
      }
        while (Enumerable.SequenceEqual(buffer1.Take(count1), buffer2.Take(count2)));

      return false;

    }
    // Compares only the first block of each stream to speed up the comparison
    private static bool PartialStreamEquals(Stream stream1, Stream stream2) {
      const int bufferSize = 2048;
      byte[] buffer1 = new byte[bufferSize];
      byte[] buffer2 = new byte[bufferSize];

      int count1, count2;

      count1 = stream1.Read(buffer1, 0, bufferSize);
      count2 = stream2.Read(buffer2, 0, bufferSize);

      if (count1 != count2)
        return false;

      // Two empty files count as equal.
      if (count1 == 0)
        return true;

      if (!Enumerable.SequenceEqual(buffer1.Take(count1), buffer2.Take(count2)))
        return false;

      return true;
    }
  }                      
}
