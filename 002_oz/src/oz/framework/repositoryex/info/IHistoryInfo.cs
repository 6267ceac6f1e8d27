/*
 * One version of an item: its number, check-in time as a long, user and comment.
 */
using System;

namespace oz.framework.repositoryex.info {
  public interface IHistoryInfo {
    string ItemID {get;}
    string ItemName {get;}
    int Version {get;}
    long CheckInTime {get;}
    string CheckInUser {get;}
    string CheckInComment {get;}
  }
}
