#!/bin/bash
# Builds and starts the SQL Server stand-in on a SQLite copy of tests/demo.sql, runs the tests
# under Xvfb, then stops the stand-in.
set -e
cd "$(dirname "$0")/.."
dotnet build stubs/SqlServerStub -nologo -v q
work=$(mktemp -d)
dotnet stubs/SqlServerStub/bin/Debug/net10.0/SqlServerStub.dll 14330 "$work/demo.db" tests/demo.sql > "$work/stub.log" &
stub=$!
trap 'kill $stub; rm -rf "$work"' EXIT
for i in $(seq 100); do grep -q listening "$work/stub.log" && break; sleep 0.2; done
SQLSTUB_PORT=14330 xvfb-run -a dotnet test tests
