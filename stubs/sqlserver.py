# A stand-in for SQL Server: speaks enough TDS on 127.0.0.1 for System.Data.SqlClient and hands
# every statement to SQLite, in a database file made from RssOrm/RssDB.sql when it is new.
# Usage: python3 stubs/sqlserver.py [port [file]]   (default 1433 RssDB.sqlite)
import os, socketserver, sqlite3, struct, sys

PORT = int(sys.argv[1]) if len(sys.argv) > 1 else 1433
FILE = sys.argv[2] if len(sys.argv) > 2 else 'RssDB.sqlite'
SCHEMA = os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', 'RssOrm', 'RssDB.sql')
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])


def ucs2(s):
    return s.encode('utf-16-le')


def b_varchar(s):
    return bytes([len(s)]) + ucs2(s)


def done(status, count=0):
    return struct.pack('<BHHQ', 0xFD, status, 0, count)


def token(kind, body):
    return struct.pack('<BH', kind, len(body)) + body


class Handler(socketserver.BaseRequestHandler):
    def read(self, n):
        data = b''
        while len(data) < n:
            part = self.request.recv(n - len(data))
            if not part:
                raise EOFError
            data += part
        return data

    def message(self):
        kind, data, status = 0, b'', 0
        while not status & 0x01:
            kind, status, length = struct.unpack('>BBH', self.read(8)[:4])
            data += self.read(length - 8)
        return kind, data

    def send(self, data):
        for i in range(0, len(data), 4000):
            last = i + 4000 >= len(data)
            self.request.sendall(struct.pack('>BBHHBB', 0x04, 1 if last else 0, len(data[i:i + 4000]) + 8, 0, 1, 0) + data[i:i + 4000])

    def handle(self):
        self.db = sqlite3.connect(FILE, isolation_level=None)
        try:
            while True:
                kind, data = self.message()
                if kind == 0x12:
                    self.send(bytes([0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 14, 0, 0, 0, 0, 0, 2]))
                elif kind == 0x10:
                    ack = bytes([1, 0x74, 0, 0, 4]) + b_varchar('stub') + bytes([14, 0, 0, 0])
                    env = bytes([7, len(COLLATION)]) + COLLATION + bytes([0])
                    self.send(token(0xAD, ack) + token(0xE3, env) + done(0))
                elif kind == 0x01:
                    self.send(self.execute(data[struct.unpack('<I', data[:4])[0]:].decode('utf-16-le'), {}))
                elif kind == 0x03:
                    self.send(self.execute(*self.rpc(data[struct.unpack('<I', data[:4])[0]:])))
                elif kind == 0x06:
                    self.send(done(0x20))
        except EOFError:
            pass
        finally:
            self.db.close()

    def rpc(self, data):
        pos, params = 6, []
        while pos < len(data):
            name = data[pos + 1:pos + 1 + 2 * data[pos]].decode('utf-16-le')
            pos += 2 + 2 * data[pos]
            kind, pos = data[pos], pos + 1
            if kind == 0x26:
                size, pos = data[pos + 1], pos + 2 + data[pos + 1]
                value = int.from_bytes(data[pos - size:pos], 'little', signed=True) if size else None
            elif struct.unpack('<H', data[pos:pos + 2])[0] == 0xFFFF:
                pos += 7
                size, pos = struct.unpack('<Q', data[pos:pos + 8])[0], pos + 8
                value = None if size == 0xFFFFFFFFFFFFFFFF else b''
                while value is not None:
                    chunk, pos = struct.unpack('<I', data[pos:pos + 4])[0], pos + 4
                    if not chunk:
                        break
                    value, pos = value + data[pos:pos + chunk], pos + chunk
            else:
                size, pos = struct.unpack('<H', data[pos + 7:pos + 9])[0], pos + 9
                value = None if size == 0xFFFF else data[pos:pos + size]
                pos += 0 if value is None else size
            params.append((name, value.decode('utf-16-le') if isinstance(value, bytes) else value))
        return params[0][1], {name[1:]: value for name, value in params[2:]}

    def execute(self, sql, params):
        try:
            cursor = self.db.execute(sql, params)
            rows = cursor.fetchall()
        except sqlite3.Error as error:
            text = str(error)
            body = struct.pack('<iBBH', 50000, 1, 16, len(text)) + ucs2(text) + b_varchar('stub') + b_varchar('') + struct.pack('<i', 1)
            return token(0xAA, body) + done(0x02)
        if cursor.description is None:
            return done(0x10, max(cursor.rowcount, 0))
        ints = [all(isinstance(row[i], int) for row in rows if row[i] is not None) and any(row[i] is not None for row in rows)
                for i in range(len(cursor.description))]
        out = struct.pack('<BH', 0x81, len(ints))
        for column, is_int in zip(cursor.description, ints):
            out += struct.pack('<IH', 0, 1) + (bytes([0x26, 4]) if is_int else b'\xE7' + struct.pack('<H', 8000) + COLLATION) + b_varchar(column[0])
        for row in rows:
            out += b'\xD1'
            for value, is_int in zip(row, ints):
                if is_int:
                    out += b'\x00' if value is None else struct.pack('<Bi', 4, value)
                elif value is None:
                    out += b'\xFF\xFF'
                else:
                    out += struct.pack('<H', len(ucs2(str(value)))) + ucs2(str(value))
        return out + done(0x10, len(rows))


if __name__ == '__main__':
    if not os.path.exists(FILE):
        with open(SCHEMA) as schema:
            sqlite3.connect(FILE, isolation_level=None).executescript(
                schema.read().replace('int IDENTITY(1,1) PRIMARY KEY', 'INTEGER PRIMARY KEY AUTOINCREMENT'))
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer(('127.0.0.1', PORT), Handler).serve_forever()
