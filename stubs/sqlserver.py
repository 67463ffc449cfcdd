# Stand-in for SQL Server: just enough TDS for SqlClient; sqlite3 runs the SQL on a database loaded
# from a SQL file. Usage: sqlserver.py PORT FILE (PORT 0: any free); prints the port.
import socket, sqlite3, struct, sys

def done(count=0):
	return struct.pack('<BHHQ', 0xFD, 0x10, 0, count)

def result(cursor):
	rows = cursor.fetchall()
	ints = [isinstance(value, int) for value in rows[0]] if rows else [False] * len(cursor.description)
	out = b'\x81' + struct.pack('<H', len(ints))
	for isint, column in zip(ints, cursor.description):
		out += bytes(6) + (b'\x38' if isint else b'\xE7\x40\x1F\x09\x04\xD0\x00\x34') + bytes([len(column[0])]) + column[0].encode('utf-16le')
	for row in rows:
		out += b'\xD1'
		for isint, value in zip(ints, row):
			text = str(value).encode('utf-16le')
			out += struct.pack('<i', value) if isint else struct.pack('<H', len(text)) + text
	return out + done(len(rows))

def send(connection, data):
	connection.sendall(struct.pack('>BBHI', 4, 1, len(data) + 8, 0) + data)

database = sqlite3.connect(':memory:')
database.executescript(open(sys.argv[2]).read())
listener = socket.create_server(('127.0.0.1', int(sys.argv[1])))
print(listener.getsockname()[1], flush=True)
while True:
	connection = listener.accept()[0]
	stream = connection.makefile('rb')
	while header := stream.read(8):
		message = stream.read(struct.unpack('>H', header[2:4])[0] - 8)
		if header[0] == 0x12:
			send(connection, b'\x00\x00\x0B\x00\x06\x01\x00\x11\x00\x01\xFF' + bytes(6) + b'\x02')
		elif header[0] == 0x10:
			send(connection, b'\xAD\x0A\x00\x01\x74\x00\x00\x04' + bytes(5) + done())
		else:
			sql = message[struct.unpack('<I', message[:4])[0]:].decode('utf-16le')
			send(connection, done() if sql.startswith('use ') else result(database.execute(sql)))
	connection.close()
