/*
 * Exception type in the sql namespace that carries only a message.
 */
using System;

namespace jp.torlatix.sql {
  public class TorlatixDBException : Exception {

    public TorlatixDBException(string message) : base(message) { }

  }
}
