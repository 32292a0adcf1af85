#!/usr/bin/env bash
# Builds the tests once, starts one Xvfb, then runs each test class in a test host of its own: the program keeps its state in
# statics (the connection, the current project, the settings), as one running program does.
set -u
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build DatabaseManager.Tests.csproj || exit 1
# One X server for the whole run, on the first free display; it ends with the script.
n=90; while [ -e /tmp/.X$n-lock ] || [ -e /tmp/.X11-unix/X$n ]; do n=$((n + 1)); done
Xvfb :$n -screen 0 1280x1024x24 -nolisten tcp >/dev/null 2>&1 &
xvfb=$!
trap 'kill $xvfb 2>/dev/null' EXIT
for i in $(seq 100); do [ -S /tmp/.X11-unix/X$n ] && break; sleep 0.1; done
export DISPLAY=:$n
passed=0; failed=0
for c in $(grep -ho 'public class [A-Za-z]*Tests\b' *.cs | awk '{print $3}' | sort -u); do
  out=$(dotnet test DatabaseManager.Tests.csproj --no-build --blame-hang-timeout 180s \
        --filter "FullyQualifiedName~DatabaseManager.Tests.$c." 2>&1)
  rc=$?
  echo "$out" | grep -vE '^\s*$|NU1603'
  p=$(echo "$out" | sed -n 's/.*Passed: *\([0-9]*\),.*/\1/p' | tail -1); f=$(echo "$out" | sed -n 's/.*Failed: *\([0-9]*\),.*/\1/p' | tail -1)
  passed=$((passed + ${p:-0})); failed=$((failed + ${f:-0}))
  [ $rc -eq 0 ] || [ "${f:-0}" -gt 0 ] || failed=$((failed + 1))
done
echo "$passed passed, $failed failed"
[ $failed -eq 0 ]
