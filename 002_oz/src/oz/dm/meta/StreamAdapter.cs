/*
 * Wraps a read stream so that one byte can be peeked with PreLoadByte and still be returned by the
 * next ReadByte or Read. The peeked value lives in _preLoadedByte, where -2 means nothing is held
 * and -1 means end of stream was peeked. Position reports one less while a byte is held, and
 * setting Position discards it. Write, WriteByte, Flush, SetLength and Seek do nothing.
 */
using System;
using System.IO;

namespace oz.dm.meta {

	sealed class StreamAdapter : Stream {
		private Stream _stream;
		/// <summary>
		/// ReadByte only returns values from -1 to 255, so -2 can never be mistaken for a real peek
		/// result.
		/// </summary>
		private const int SignificantNumber = -2;
		private int _preLoadedByte = SignificantNumber;

		public StreamAdapter(Stream stream) {
			_stream = stream;
		}

		#region Implementation for Stream

		public override bool CanRead {
			get { return _stream.CanRead; }
		}

		public override bool CanWrite {
			get { return _stream.CanWrite; }
		}

		public override bool CanSeek {
			get { return _stream.CanSeek; }
		}

		public override long Length {
			get { return _stream.Length; }
		}

		public override void Close() {
			_stream.Close();
		}

		#region Position getter/setter

		public override long Position {
			get {
				if(SignificantNumber != _preLoadedByte) {
					// Example: after a peek the inner stream is at 10, but the caller has consumed
					// only up to 9, so 9 is reported.
					return _stream.Position - 1;
				} else {
					return _stream.Position;
				}
			}
			set {
				_preLoadedByte = SignificantNumber;
				_stream.Position = value;
			}
		}

		#endregion

		#region Unsupported member functions

		[Obsolete("This method does not affect to this stream")]
		public override void Flush() {
		}

		[Obsolete("This method does not affect to this stream")]
		public override long Seek(long offset, SeekOrigin origin) {
			// Returns -1 without moving; the only way to reposition is the Position setter.
			return -1;
		}

		[Obsolete("This method does not affect to this stream")]
		public override void SetLength(long value) {
		}

		public override int ReadByte() {
			if(SignificantNumber != _preLoadedByte) {
				int result = _preLoadedByte;
				_preLoadedByte = SignificantNumber;
				return result;
			} else {
				return _stream.ReadByte();
			}
		}

		[Obsolete("This method does not affect to this stream")]
		public override void WriteByte(byte value) {
		}

		#endregion

		#region Impl of read/write byte buffer

		public override int Read(byte[] array, int offset, int count) {
			if(SignificantNumber != _preLoadedByte) {
				// A peeked end of stream makes Read return 0 without touching the inner stream,
				// and the -1 stays held for later Read calls; ReadByte returns it once and clears
				// it.
				if(-1 == _preLoadedByte) {
					return 0;
				}
				array[offset] = (byte)_preLoadedByte;
				_preLoadedByte = SignificantNumber;
				// Example: with count 4, the held byte goes to array[offset] and the inner stream
				// fills up to 3 more, so the result is 1 plus what the inner read returned.
				return (1 + _stream.Read(array, offset + 1, count - 1));
			} else {
				return _stream.Read(array, offset, count);
			}
		}

		[Obsolete("This method does not affect to this stream")]
		public override void Write(byte[] array, int offset, int count) {
		}

		#endregion

		#endregion

		/// <summary>
		/// Calling this repeatedly returns the same held value without reading further.
		/// </summary>
		public int PreLoadByte() {
			if(SignificantNumber == _preLoadedByte) {
				_preLoadedByte = _stream.ReadByte();
			}
			return _preLoadedByte;
		}
	}
}
