#!/usr/bin/env bash
# Builds the tests once, then runs each test class in a test host of its own: the program keeps its state in
# statics (the connection, the current project, the settings), as one running program does.
set -u
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build DatabaseManager.Tests.csproj || exit 1
passed=0; failed=0
for c in $(grep -ho 'public class [A-Za-z]*Tests\b' *.cs | awk '{print $3}' | sort -u); do
  out=$(xvfb-run -a dotnet test DatabaseManager.Tests.csproj --no-build --blame-hang-timeout 180s \
        --filter "FullyQualifiedName~DatabaseManager.Tests.$c." 2>&1)
  rc=$?
  echo "$out" | grep -vE '^\s*$|NU1603'
  p=$(echo "$out" | sed -n 's/.*Passed: *\([0-9]*\),.*/\1/p' | tail -1); f=$(echo "$out" | sed -n 's/.*Failed: *\([0-9]*\),.*/\1/p' | tail -1)
  passed=$((passed + ${p:-0})); failed=$((failed + ${f:-0}))
  [ $rc -eq 0 ] || [ "${f:-0}" -gt 0 ] || failed=$((failed + 1))
done
echo "$passed passed, $failed failed"
[ $failed -eq 0 ]
